/*
 * Loads one chapter's flowchart description and title atlas, then lays out its buttons and lines
 * as children of this object. Create parses JSON into FlowchartData, either directly from
 * Resources or through ResourceManager with a Resources fallback. Both paths then call LoadTitle,
 * whose callback stores any atlas it gets and starts CreateView. CreateView walks
 * FlowchartData.position row by row, spawning one piece per frame and moving down PARTS_HEIGT each
 * row. The panel and scroll view stay disabled while the first rows are built. Pieces are only
 * created after both callbacks have set FlowchartData and TitleAtlas, and they read these through
 * the scene.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using MiniJSON;
using Obnedor.UniLib;

public class Flowchart : MonoBehaviour {

	/// <summary>
	/// フローチャートプレハブのパス
	/// </summary>
	private const string FRAME_PREFAB_PATH = "Prefabs/MainMenu/Flowchart/";

	/// <summary>
	/// スクリプトユーティリティのあるフォルダパス
	/// </summary>
	private const string FLOWCHART_TEXT_PATH = "ScriptUtility/chapter{0}_flow";

	/// <summary>
	/// フローチャートタイトルのパス
	/// </summary>
	private const string FLOWCHART_TITLE_PATH = "flowchart/flowchart{0}titleatlas";

	/// <summary>
	/// 開始時のX座標
	/// </summary>
	private const int START_POSITION_X = -200;

	/// <summary>
	/// 開始時のY座標
	/// </summary>
	private const int START_POSITION_Y = 390;
	
	/// <summary>
	/// 要素の横間隔
	/// </summary>
	private const int INTERVAL_X = 100;

	/// <summary>
	/// 指定した章の通常タイトルスプライト
	/// </summary>
	public UIAtlas[] titleAtlas;

	/// <summary>
	/// フローチャート情報
	/// </summary>
	private string flowchartInfo;

	/// <summary>
	/// フローチャートデータ
	/// </summary>
	public Obnedor.FlowchartData FlowchartData { get; private set; }

	//フローチャートアトラス
	public UIAtlas TitleAtlas { get; private set; }

	/// <summary>
	/// 生成
	/// </summary>
	public void Create(int chapterId) {
		// DL版かどうかを判定する。
		string rvForNewDirectory = Obnedor.ApplicationInfo.ResourceVersion;
		string arvForNewDirectory = "0.0.3.j";
		// string.Compare orders the two version strings; when the fixed string sorts at or after
		// ResourceVersion, the flowchart is read from Resources at once, otherwise it comes
		// through ResourceManager's callback.
		int compareResult = string.Compare(arvForNewDirectory, rvForNewDirectory);
		// ２重実装しないように分岐
		if (compareResult >= 0) {
			// Resourceからロードする
			flowchartInfo = LoadFlowChartInfoFromResources(chapterId);
			// The as cast gives null when the JSON top level is not an object; FlowchartData
			// receives that value as it is.
			Dictionary<string, object> info = (Json.Deserialize(flowchartInfo) as Dictionary<string, object>);
			FlowchartData = new Obnedor.FlowchartData(chapterId, info);
			LoadTitle(chapterId);
		} else {
			// リソースマネージャからロードする
			string scriptUtilityPath = string.Format("GameData/jp/scriptutility/{0}", ScenarioEngine.ResourceManager.GetFlowchartFilename(chapterId));
			ScenarioEngine.ResourceManager.LoadFlowchart(
				scriptUtilityPath
				, delegate(string result) {
					// A null or empty loaded result falls back to the bundled text, so parsing
					// gets the Resources copy instead.
					if(string.IsNullOrEmpty(result)) {
						result = LoadFlowChartInfoFromResources(chapterId);
					}
					flowchartInfo = result;
					Dictionary<string, object> info = (Json.Deserialize(flowchartInfo) as Dictionary<string, object>);
					FlowchartData = new Obnedor.FlowchartData(chapterId, info);
					LoadTitle(chapterId);
				}
			);
		}
		
	}

	/// <summary>
	/// Loads the title.
	/// </summary>
	/// <param name="chapterId">Chapter identifier.</param>
	private void LoadTitle(int chapterId) {
		string titlePath = string.Format ("GameData/jp/flowchart/{0}", ScenarioEngine.ResourceManager.GetFlowchartTitleFilename (chapterId));

		ScenarioEngine.ResourceManager.LoadFlowchartTitle(
			titlePath
			, delegate(UIAtlas result) {
			// A null atlas leaves TitleAtlas unset, and FlowButton then uses titleAtlas; the view
			// is built either way.
			if(result != null) {
				TitleAtlas = result;
			}

			// 要素の生成
			StartCoroutine(CreateView());
		}
		);
	}

	/// <summary>
	/// 翻訳ディレクトリ名の取得
	/// </summary>
	private string GetLocalizeDirectoryName() {
		
		// 翻訳ファイルを取得
		var directoryName = "jp";
		CommonManager commonManager = CommonManager.GetInstance();
		Obnedor.DataManager dataManager = commonManager.GetOptionManager<Obnedor.DataManager>();
		string language = dataManager.systemSaveData.Language;
		// Only the exact English enum name switches to en; any other stored language keeps jp.
		if(SystemLanguage.English.ToString().Equals(language)) {
			directoryName = "en";
		}
		return directoryName;
	}
	
	/// <summary>
	/// 生成
	/// </summary>
	private IEnumerator CreateView() {
		int posY = START_POSITION_Y;

		// 要素の生成が終わるまで処理を無効化
		UIPanel panel = GetComponent<UIPanel>();
		UIScrollView sv = GetComponent<UIScrollView>();
		panel.enabled = false;
		sv.enabled = false;
		
		GameObject flowButtonPrefab = ObnedorTools.LoadResourcePrefab(FRAME_PREFAB_PATH + "FlowButton");
		GameObject flowLinePrefab = ObnedorTools.LoadResourcePrefab(FRAME_PREFAB_PATH + "FlowLine");

		var row = 0;
		foreach (List<string> pos in FlowchartData.position) {
			row++;
			// Input comes back once the tenth row starts, so the user can scroll while later rows
			// keep arriving; with fewer rows it is enabled after the loop.
			if(row == 10) {
				// 処理を解除
				panel.enabled = true;
				sv.enabled = true;
			}
			for (int i = 0; i < pos.Count; ++i) {
				string id = pos[i];
				if (string.IsNullOrEmpty(id)) {
					continue;
				}
				// Column i sits at START_POSITION_X + i * INTERVAL_X, so column 3 is at -200 + 300
				// = 100; empty cells and the literal text null leave a gap but still use up their
				// column.
				int posX = START_POSITION_X + (i * INTERVAL_X);
				if (id != "null") {
					// ids containing cp become buttons and ids containing li become lines, with cp
					// tested first; any other id is skipped, and each spawned piece yields one
					// frame.
					if (id.IndexOf("cp") >= 0) {
						CreateFlowObject<FlowButton>(flowButtonPrefab, id, FlowchartData.chapter[id], new Vector3(posX, posY, 0));
						yield return null;
					} else if (id.IndexOf("li") >= 0) {
						CreateFlowObject<FlowLine>(flowLinePrefab, id, FlowchartData.chapter[id], new Vector3(posX, posY, 0));
						yield return null;
					}
				}
			}
			// Rows start at y 390 and move down 180 each, so the third row sits at 30.
			posY -= FlowObject.PARTS_HEIGT;
		}
		// 処理を解除
		panel.enabled = true;
		sv.enabled = true;

		yield break;
	}
	
	/// <summary>
	/// 要素の生成
	/// </summary>
	private T CreateFlowObject<T>(GameObject prefab, string id, Obnedor.FlowchartData.Chapter data, Vector3 pos) where T : FlowObject {
		// UpdateView runs before the position and scroll link are set; FlowButton's title code
		// searches the scene for this Flowchart at that moment.
		T flowObject = ObnedorTools.CreateFromPrefabInParent<T>(gameObject, prefab);
		flowObject.UpdateView(id, data);
		// 要素位置の更新
		flowObject.transform.localPosition = pos;
		// ドラッグスクロールビュー紐付け
		UIScrollView scrollView = GetComponent<UIScrollView>();
		// Linking UIDragScrollView lets drags that start on a piece scroll this view, so both
		// prefabs need that component.
		flowObject.GetComponent<UIDragScrollView>().scrollView = scrollView;
		return flowObject;
	}

	/// <summary>
	/// リリース版向けの読み込み処理
	/// </summary>
	private string LoadFlowChartInfoFromResources(int chapterId) {
		string ffPath = string.Format("GameData/{0}/{1}", GetLocalizeDirectoryName(), (string.Format(FLOWCHART_TEXT_PATH, chapterId)));
		
		TextAsset ta = Resources.Load(ffPath, typeof(TextAsset)) as TextAsset;
		return ta.ToString();
	}

	/// <summary>
	/// Loads the flow chart title from resources.
	/// </summary>
	/// <returns>The flow chart title from resources.</returns>
	private UIAtlas LoadFlowChartTitleFromResources(int chapterId) {
		string ffPath = string.Format("GameData/{0}/{1}", GetLocalizeDirectoryName(), (string.Format(FLOWCHART_TITLE_PATH, chapterId)));
		
		GameObject atlasObject = Resources.Load(ffPath, typeof(GameObject)) as GameObject;
		return atlasObject.GetComponent<UIAtlas>();
	}
}
