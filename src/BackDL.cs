using UnityEngine;
using System.Collections.Generic;
using System.IO;

using ScenarioEngine;

/// <summary>
/// ダウンロードリソースの状態管理クラス（CommonManager にアタッチされる）
/// </summary>
/// <remarks>
/// ダウンロード自体は Loading シーンで行い、このクラスはその状態を持たない。
/// ダウンロード中・ダウンロード済みになることは無い。
/// </remarks>
public class BackDL : MonoBehaviour
{
	/// <summary>
	/// ダウンロードしたチャプターファイルの一覧（リソースルート直下、1行に1ファイル）
	/// </summary>
	private const string CHAPTER_LIST_FILENAME = "chapter_list.txt";

	/// <summary>
	/// ResourceManager がダウンロード先の種類を保存しているキー
	/// </summary>
	private const string STORAGE_TYPE_KEY = "scenarioengine.resourcemanager.AbsoluteResourceRootPath";

	/// <summary>
	/// リソースの確認に失敗したか（失敗を伝えた後は起動中に何度も伝えない）
	/// </summary>
	private static bool isResourceCheckFailed = false;

	/// <summary>
	/// サーバーに新しいリソースがあるか
	/// </summary>
	public static bool IsNewResources()
	{
		// Only a ResponseNG result from the last resource version check counts as new resources.
		// Every other result reports none.
		return MFRequest.LastResourceVersionResult == MFRequest.ResponseNG;
	}

	/// <summary>
	/// 新しいリソースのダウンロードが済んでいるか（常に false）
	/// </summary>
	public static bool IsDownloaded()
	{
		return false;
	}

	/// <summary>
	/// ダウンロード中か（常に false）
	/// </summary>
	public static bool IsLoading()
	{
		return false;
	}

	public static bool IsResourceCheckFailed()
	{
		return isResourceCheckFailed;
	}

	public static void SetResourcesCheckFailed()
	{
		// Nothing in this class clears the flag, so it stays set for the rest of the run.
		isResourceCheckFailed = true;
	}

	/// <summary>
	/// ダウンロード先がキャッシュか（外部ストレージでないか）
	/// </summary>
	public static bool IsResourceDownloadCache()
	{
		string type = PlayerPrefs.GetString(STORAGE_TYPE_KEY);
		// An unset key counts as cache.
		return string.IsNullOrEmpty(type) || type == ResourceManager.STORAGE_TYPE_CACHE;
	}

	/// <summary>
	/// ダウンロードしたチャプターファイルで見つからないものを返す
	/// </summary>
	/// <returns>一覧が無ければ "no chapter"、一覧が空なら "no chapter data"、見つからないファイルがあればその名前、全部あれば空文字</returns>
	public static string GetNotFoundChapterFile()
	{
		string root = ResourceManager.AbsoluteResourceRootPath;
		string listPath = root + "/" + CHAPTER_LIST_FILENAME;
		if (!File.Exists(listPath))
		{
			return "no chapter";
		}

		var files = new List<string>();
		foreach (string line in File.ReadAllLines(listPath))
		{
			// Blank and whitespace-only lines are skipped, and names are trimmed so stray spaces
			// do not make a present file look missing.
			if (!string.IsNullOrEmpty(line.Trim()))
			{
				files.Add(line.Trim());
			}
		}
		if (files.Count == 0)
		{
			return "no chapter data";
		}

		// Checking stops at the first missing file in list order, so only that one name is
		// returned.
		foreach (string file in files)
		{
			if (!File.Exists(root + "/" + file))
			{
				return file;
			}
		}
		return string.Empty;
	}
}
