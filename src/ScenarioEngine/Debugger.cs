using UnityEngine;
using System.Collections.Generic;
using System.Text;

namespace ScenarioEngine
{
    /// <summary>
    /// コンソールにデバッグログを出すための静的クラス
    /// </summary>
    public static class Debugger {
    		//何段階インデントさせるか
    	private const string STEP = "   ";
    		//インデントが変わるときの矢印
    	private const string ARROW = " -> ";
    		//Nullのとき
    	private const string NULL_STRING = "null!";
    		//配列の中身がないとき
    	private const string EMPTY_ARRAY = "array is empty!";
    		//リストの中身がないとき
    	private const string EMPTY_LIST = "list is empty!";
    		//ディカクショナリの中身がないとき
    	private const string EMPTY_DICTIONARY = "dictionary is empty!";
    	
    	/// <summary>
    	/// ログに出力すること
    	/// </summary>
    	public static void Log(string message) {
    	}
    	
    	/// <summary>
    	/// デバッグ用のログメッセージ
    	/// </summary>
    	/// <param name="message">表示するメッセージ</param>
    	/// <param name="item">付加情報</param>
    	public static void Log(string message, object item) {
    	}
    	
    	/// <summary>
    	/// デバッグ用のログメッセージ
    	/// </summary>
    	/// <param name="message">表示するメッセージ</param>
    	/// <param name="item">付加情報</param>
    	public static void Log(string message, object[] item) {
    	}
    	
    	/// <summary>
    	/// デバッグ用のログメッセージ
    	/// </summary>
    	/// <param name="message">表示するメッセージ</param>
    	/// <param name="item">付加情報</param>
    	/// <typeparam name="T">任意型</typeparam>
    	public static void Log<T>(string message, ICollection<T> item) {
    	}
    	
    	/// <summary>
    	/// デバッグ用のログメッセージ
    	/// </summary>
    	/// <param name="message">表示するメッセージ</param>
    	/// <param name="item">付加情報</param>
    	/// <typeparam name="T1">任意型</typeparam>
    	/// <typeparam name="T2">任意型</typeparam>
    	public static void Log<T1, T2>(string message, Dictionary<T1, T2> item) {
    	}
    	
    	/// <summary>
    	/// エラーを出すときに使うメソッド
    	/// </summary>
    	public static void Error(string message) {
    	}
    	
    	/// <summary>
    	/// エラーを出すときに使うメソッド
    	/// </summary>
    	/// <param name="message">メッセージ</param>
    	/// <param name="item">付加情報</param>
    	public static void Error(string message, object item) {
    	}
    	
    	/// <summary>
    	/// エラーを出すときに使うメソッド
    	/// </summary>
    	/// <param name="message">メッセージ</param>
    	/// <param name="item">付加情報</param>
    	public static void Error(string message, object[] item) {
    	}
    	
    	/// <summary>
    	/// エラーを出すときに使うメソッド
    	/// </summary>
    	/// <param name="message">メッセージ</param>
    	/// <param name="item">付加情報</param>
    	/// <typeparam name="T">任意型</typeparam>
    	public static void Error<T>(string message, ICollection<T> item) {
    	}
    	
    	/// <summary>
    	/// エラーを出すときに使うメソッド
    	/// </summary>
    	/// <param name="message">メッセージ</param>
    	/// <param name="item">付加情報</param>
    	/// <typeparam name="T1">任意型</typeparam>
    	/// <typeparam name="T2">任意型</typeparam>
    	public static void Error<T1, T2>(string message, Dictionary<T1, T2> item) {
    	}
    	
    	/// <summary>
    	/// 例外を出すときに使うメソッド
    	/// </summary>
    	public static void Exception(string message) {
    	}
    	
    	/// <summary>
    	/// 例外を出すときに使うメソッド
    	/// </summary>
    	/// <param name="message">メッセージ</param>
    	/// <param name="item">付加情報</param>
    	public static void Exception(string message, object item) {
    	}
    	
    	/// <summary>
    	/// 例外を出すときに使うメソッド
    	/// </summary>
    	/// <param name="message">メッセージ</param>
    	/// <param name="item">付加情報</param>
    	public static void Exception(string message, object[] item) {
    	}
    	
    	/// <summary>
    	/// 例外を出すときに使うメソッド
    	/// </summary>
    	/// <param name="message">メッセージ</param>
    	/// <param name="item">付加情報</param>
    	/// <typeparam name="T">任意型</typeparam>
    	public static void Exception<T>(string message, ICollection<T> item) {
    	}
    	
    	/// <summary>
    	/// 例外を出すときに使うメソッド
    	/// </summary>
    	/// <param name="message">メッセージ</param>
    	/// <param name="item">付加情報</param>
    	/// <typeparam name="T1">任意型</typeparam>
    	/// <typeparam name="T2">任意型</typeparam>
    	public static void Exception<T1, T2>(string message, Dictionary<T1, T2> item) {
    	}
    	
    	/// <summary>
    	/// メッセージの追加
    	/// </summary>
    	private static void AddMessage(StringBuilder builder, int depth, string message) {
    		// Each depth level adds one STEP of three spaces. Depth 2 gives six spaces before the
    		// message.
    		for (int i = 0; i < depth; i++) {
    			builder.Append (STEP);
    		}
    		builder.AppendLine (message);
    	}
    	
    	/// <summary>
    	/// オブジェクトのログメッセージ化
    	/// </summary>
    	private static StringBuilder ConvertObject(StringBuilder builder, int depth, object item) {
    		// A null item writes NULL_STRING, so it is not confused with an object whose text is
    		// empty.
    		if (item == null) {
    			AddMessage(builder, depth, NULL_STRING);
    		} else {
    			AddMessage (builder, depth, System.Convert.ToString (item));
    		}
    		return builder;
    	}
    	
    	/// <summary>
    	/// 配列のログメッセージ化
    	/// </summary>
    	private static StringBuilder ConvertArray(StringBuilder builder, int depth, object[] item) {
    		// Null and empty arrays are checked before any indexing. Each case writes exactly one
    		// line.
    		if (item == null) {
    			AddMessage (builder, depth, NULL_STRING);
    		} else if (item.Length == 0) {
    			AddMessage (builder, depth, EMPTY_ARRAY);
    		} else {
    			//インデックスと値をセットで追加
    			for (int i = 0; i < item.Length; i++) {
    				// Each element gets its own line as "index -> value", for example "0 -> foo".
    				AddMessage (builder, depth, i + ARROW + item[i]);
    			}
    		}
    		return builder;
    	}
    	
    	/// <summary>
    	/// リストのログメッセージ化
    	/// </summary>
    	private static StringBuilder ConvertList<T>(StringBuilder builder, int depth, ICollection<T> item) {
    		// Null is checked before Count. Calling Count on a null collection would throw.
    		if (item == null) {
    			AddMessage (builder, depth, NULL_STRING);
    		} else if (item.Count == 0) {
    			AddMessage (builder, depth, EMPTY_LIST);
    		} else {
    			//インデックスと値をセットで追加
    			int i = 0;
    			// The collection must not be changed while this loop runs, or the enumerator
    			// throws.
    			foreach (T val in item) {
    				AddMessage (builder, depth, i + ARROW + System.Convert.ToString (val));
    				i++;
    			}
    		}
    		return builder;
    	}
    	
    	/// <summary>
    	/// ディカクショナリのログメッセージ化
    	/// </summary>
    	private static StringBuilder ConvertDictionary<A, B>(StringBuilder builder, int depth, Dictionary<A, B> item) {
    		if (item == null) {
    			AddMessage (builder, depth, NULL_STRING);
    		} else if (item.Count == 0) {
    			AddMessage (builder, depth, EMPTY_DICTIONARY);
    		} else {
    			//キーとバリューをセットで追加
    			foreach (KeyValuePair<A, B> kvp in item) {
    				// Entries are indented one level deeper than depth, unlike arrays and lists,
    				// which use depth as it is.
    				AddMessage (builder, depth + 1, System.Convert.ToString (kvp.Key) + ARROW + System.Convert.ToString (kvp.Value));
    			}
    		}
    		return builder;
    	}
    }
}
