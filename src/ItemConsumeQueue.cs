/*
 * One item-consumption entry made of a type and a transaction ID. It is either built fresh or
 * rebuilt from a saved dictionary, and ToDictionary turns it back into that same two-key form.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// サーバーへ送るアイテム消費のキュー（transaction_idごとに消化される）
/// </summary>
public class ItemConsumeQueue
{
	/// <summary>
	/// 消費したアイテムの種類
	/// </summary>
	public enum QueueType
	{
		pocket_feather,
	}

	const string KEY_TYPE = "type";
	const string KEY_TRANSACTION_ID = "transaction_id";

	public QueueType type;
	public string transactionID;

	/// <summary>
	/// transaction_idに使うGUIDを作成
	/// </summary>
	public static string CreateGUID()
	{
		// Uses the default GUID text form: 32 hex digits in hyphenated groups, 36 characters in
		// all.
		return Guid.NewGuid().ToString();
	}

	/// <summary>
	/// 新しいキューを作成
	/// </summary>
	public static ItemConsumeQueue Create(QueueType type, string transactionID)
	{
		var queue = new ItemConsumeQueue();
		queue.type = type;
		queue.transactionID = transactionID;
		return queue;
	}

	/// <summary>
	/// 保存した辞書からキューを作成
	/// </summary>
	public static ItemConsumeQueue Create(Dictionary<string, object> dictionary)
	{
		var queue = new ItemConsumeQueue();
		// The type is stored by its name, so "pocket_feather" parses back to the enum value. A
		// missing key, a null value or an unknown name throws rather than falling back to a
		// default.
		queue.type = (QueueType)Enum.Parse(typeof(QueueType), dictionary[KEY_TYPE].ToString());
		queue.transactionID = dictionary[KEY_TRANSACTION_ID].ToString();
		return queue;
	}

	/// <summary>
	/// 保存・送信用の辞書
	/// </summary>
	public Dictionary<string, object> ToDictionary()
	{
		var dictionary = new Dictionary<string, object>();
		dictionary[KEY_TYPE] = type.ToString();
		dictionary[KEY_TRANSACTION_ID] = transactionID;
		return dictionary;
	}
}
