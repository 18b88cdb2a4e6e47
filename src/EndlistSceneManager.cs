/*
 * Ending list screen: on Start it runs base setup, then loads the ending list text through
 * ResourceManager. If that text comes back empty, it falls back to a bundled text asset chosen by
 * language. The JSON becomes an EndlistData, and one frame prefab per entry is created under the
 * grid and wired to the scroll view. Back returns to the Chapter scene.
 */
using UnityEngine;
using MiniJSON;
using ScenarioEngine;
using Obnedor;
using Obnedor.UniLib;
using System.Collections.Generic;

/// <summary>
/// エンド一覧のSCManager
/// </summary>
public class EndlistSceneManager : MainMenuSceneBase
{

	private const string FRAME_PREFAB_PATH = "Prefabs/MainMenu/Endlist/MainMenuEndListFrame";
	private const string ENDLIST_TEXT_PATH = "ScriptUtility/ending_list";

	[SerializeField]
	private UIScrollView scrollView;
	[SerializeField]
	private UIGrid grid;

	private List<MainMenuEndListFrame> lists = new List<MainMenuEndListFrame>();

	protected override void Start()
	{
		base.Start();

		Load();
	}

    protected override void OnBack()
    {
        base.OnBack();

        SceneChange("Chapter");
    }

	/// <summary>
	/// エンド一覧の読み込み開始
	/// </summary>
	private void Load()
	{
		//メインディレクトリをscriptにしているので、Uitilityに行きたい場合はscriptutilityとする
		string path = string.Format("GameData/jp/scriptutility/{0}", ResourceManager.GetEndlistFilename());
		ResourceManager.LoadEndinglist(path, (result) =>
		{

			// A null or empty result triggers the fallback. From here on, result is always the
			// bundled text or the loaded text.
			if (string.IsNullOrEmpty(result))
			{
				//サーバにないなら、Resourceから取る
				result = LoadEndlistFromResources();
			}

			Dictionary<string, object> dic = Json.Deserialize(result) as Dictionary<string, object>;
			CreateList(new Obnedor.EndlistData(dic));

		});
	}

	/// <summary>
	/// 地域ディレクトリ名を取得する (jp, en)
	/// </summary>
	/// <returns></returns>
	private string GetLocalizeDirectoryName()
	{
		string localized = "jp";

		var mgr = CommonManager.GetInstance();
		var data = mgr.GetOptionManager<DataManager>();

		// 現在の設定言語
		string res = data.systemSaveData.Language;

		//設定言語が英語かどうか
		if (SystemLanguage.English.ToString().Equals(res))
		{
			// Any language other than English falls back to "jp".
			localized = "en";
		}
		return localized;
	}

	/// <summary>
	/// エンドリストをResourceフォルダから取って代入する
	/// </summary>
	private string LoadEndlistFromResources()
	{
		string path = string.Format("GameData/{0}/{1}", GetLocalizeDirectoryName(), ENDLIST_TEXT_PATH);

		TextAsset textAsset = UnityEngine.Resources.Load(path, typeof(TextAsset)) as TextAsset;
		return textAsset.ToString();
	}


	/// <summary>
	/// エンドリストの作成処理
	/// </summary>
	private void CreateList(EndlistData endlistData)
	{
		foreach (EndlistData.Data datum in endlistData.Lists)
		{
			lists.Add(CreateFrame(datum));
			// The grid is repositioned after each frame is added, not just once at the end.
			grid.Reposition();
		}
	}

	/// <summary>
	/// エンドリストのフレームを作成する
	/// </summary>
	private MainMenuEndListFrame CreateFrame(EndlistData.Data endlistData)
	{
		MainMenuEndListFrame frame = ObnedorTools.CreateFromResourcePrefabInParent<MainMenuEndListFrame>(FRAME_PREFAB_PATH, grid.gameObject);
		frame.EndlistData = endlistData;
		frame.GetComponent<UIDragScrollView>().scrollView = scrollView;
		return frame;
	}

	public void OnEndingListButton()
	{
	}

}
