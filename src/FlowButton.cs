/*
 * Shows one chapter node of the flowchart and reacts to taps on it. UpdateView lets FlowObject
 * record the id and chapter data and draw the lines, then picks the title sprite and the frame
 * background from the chapter's flag, filename and line codes. A tap on an unopened chapter only
 * shows the not-read popup. On an opened chapter without a filename, a tap reloads the Flowchart
 * scene for the current chapter. With a filename, it asks for confirmation, then writes an
 * autosave at that chapter, deletes history and moves to GameMain. Both scene changes stop the BGM
 * first and use the Normal fade.
 */
using UnityEngine;
using MiniJSON;

[RequireComponent (typeof(UISprite))]
public class FlowButton : FlowObject
{
	/// <summary>
	/// 未読時に表示するスプライト名
	/// </summary>
	private const string NO_READ_SPRITE_NAME = "cp_hatena";

	/// <summary>
	/// クリア時に表示するスプライト名
	/// </summary>
	private const string CLEAR_SPRITE_NAME = "selected_flowchart_button";

	/// <summary>
	/// 通常エンドの時に表示するスプライト名
	/// </summary>
	private const string NORMAL_END_SPRITE_NAME = "selected_nomalend_flowchart_button";

	/// <summary>
	/// トゥルーエンドクリア時に表示するスプライト名
	/// </summary>
	private const string TRUE_END_SPRITE_NAME = "selected_turuend_flowchart_button";

	/// <summary>
	/// トゥルーエンドの章名
	/// </summary>
	private const string TRUE_END_CHAPTER_NAME = "cpend";

	/// <summary>
	/// タイトルタグ
	/// </summary>
	private const string SPACE_TAG = "<s>";

	/// <summary>
	/// タイトル
	/// </summary>
	[SerializeField]
	private UISprite titleSprite;

	/// <summary>
	/// Epoch used to turn the current UTC time into whole Unix seconds for the autosave timestamp.
	/// </summary>
	private static System.DateTime UNIX_TIME = new System.DateTime(1970, 1, 1, 0, 0, 0, 0);

	/// <summary>
	/// ビュー更新
	/// </summary>
	public override void UpdateView(string id, Obnedor.FlowchartData.Chapter data) {
		base.UpdateView(id, data);
		SetTitle();
		SetBackground();
	}

	/// <summary>
	/// タイトル更新
	/// </summary>
	private void SetTitle() {
		//シーン取得
		Flowchart flowchart = FindObjectOfType<Flowchart>();
		//シーンを取得したかどうか
		titleSprite.gameObject.SetActive (true);
		// An opened chapter (flag above zero) shows its own title sprite named by id. A closed
		// chapter still does when it has no filename, and otherwise shows the unread placeholder
		// sprite while keeping its current atlas.
		bool isChapterScene = IsOpenedChapter(chapterData.flag);
		if (isChapterScene) {
			//アトラスの読み込み
			if (flowchart.TitleAtlas != null) {
				titleSprite.atlas = flowchart.TitleAtlas;
			} else {
				// Without an atlas from LoadFlowchartTitle, the inspector array is indexed by
				// ChapterId minus one, so chapter 1 uses titleAtlas[0].
				titleSprite.atlas = flowchart.titleAtlas[flowchart.FlowchartData.ChapterId - 1];
			}
			titleSprite.spriteName = id;
		} else {
			if(string.IsNullOrEmpty(chapterData.filename)) {
				//アトラスの読み込み
				if (flowchart.TitleAtlas != null) {
					titleSprite.atlas = flowchart.TitleAtlas;
				} else {
					titleSprite.atlas = flowchart.titleAtlas[flowchart.FlowchartData.ChapterId - 1];
				}
				titleSprite.spriteName = id;
			} else {
				//未回収状態
				titleSprite.spriteName = NO_READ_SPRITE_NAME;
			}
		}
	}

	/// <summary>
	/// 背景の更新
	/// </summary>
	private void SetBackground() {
		//章クリアフラグ
		bool isChapterClear = IsOpenedChapter(chapterData.flag);
		// Only opened chapters change their background; others keep the sprite the object already
		// had. The true-end check wins over the end check: an id containing cpend gets the
		// true-end frame even when it would also count as an end.
		if(isChapterClear) {
			UISprite sprite = GetComponent<UISprite>();
			// A chapter counts as an end when it has a filename and every one of its line codes is
			// exactly T, TL or TR.
			bool isEnd = IsLast() && !string.IsNullOrEmpty(chapterData.filename);
			bool isTrueEnd = id.IndexOf(TRUE_END_CHAPTER_NAME) != -1;
			if(isTrueEnd) {
				sprite.spriteName = TRUE_END_SPRITE_NAME;
			} else if(isEnd) {
				sprite.spriteName = NORMAL_END_SPRITE_NAME;
			} else {
				sprite.spriteName = CLEAR_SPRITE_NAME;
			}
		}
	}

	private bool IsLast()
	{
		bool result = true;
		// Each whole code is compared, not its colon parts, so T:B stops the check; an empty line
		// list leaves result true.
		foreach (string line in chapterData.line) {
			if(line != "T" && line != "TL" && line != "TR") {
				result = false;
				break;
			}
		}
		
		return result;
	}

	/// <summary>
	/// BGM停止処理
	/// </summary>
	private void StopBGM() {
		Obnedor.UniLib.BGMManager manager = CommonManager.GetInstance().bgmManager;
		manager.StopBGM(false);
	}

	/// <summary>
	/// シーン移動
	/// </summary>
	private void SceneChange(string sceneName) {
		StopBGM();
		AliceSceneBase sceneManager = FindObjectOfType<AliceSceneBase>();
		sceneManager.SceneChange(sceneName, FadeManager.FadeType.Normal);
	}

	/// <summary>
	/// フレーム
	/// </summary>
	public void OnFrame() {

		//章が見つからない
		if(!IsOpenedChapter(chapterData.flag)) {
			//未読ポップアップを呼び出す
			this.OpenNotReadPopup();
			return;
		}

		//filenameがない場合は次のフローチャートへ
		if(string.IsNullOrEmpty(chapterData.filename)) {
			//次のフローチャートへの移動処理
			this.NextFlowchart();
		} else {
			//フローチャートからジャンプダイアログを開く
			this.OpenFlowchartJumpPopup();
		}
	}

	/// <summary>
	/// 次のフローチャートへの移動を行う
	/// </summary>
	private void NextFlowchart() {
		Obnedor.DataManager dataManager = Obnedor.DataManager.GetDataManager();
		// 次ページ用のパラメータ格納
		FlowchartSceneManager flowchart = FindObjectOfType<FlowchartSceneManager>();
		Obnedor.FlowchartData data = flowchart.Flowchart.FlowchartData;
		// Passes the current chapter id through nextSceneParam; FlowchartSceneManager.Start reads
		// and removes chapter_id and goes back to the Chapter scene when the key is missing.
		dataManager.nextSceneParam.Add("chapter_id", data.ChapterId.ToString());
		//シーン移動
		SceneChange("Flowchart");
	}
	
	public void OnClearButton(){
	}
	
	public void OnResetButton(){
	}

	/// <summary>
	/// フローチャートジャンプダイアログを表示
	/// </summary>
	private void OpenFlowchartJumpPopup()
	{
		AliceBasePopup popup = PopupBase.Create<AliceBasePopup>();

		string title = Localization.Get("popup_flowchart_jump_title");
		string body = string.Format(Localization.Get("popup_flowchart_jump_body"), chapterData.chapter, Fairing(chapterData.title));

		popup.Title = title;
		popup.Body = body;
		popup.OnTwoCloseStart = () => 
		{
			//UNIXタイム取得
			System.DateTime nowTime = System.DateTime.Now.ToUniversalTime ();
			// Truncating TotalSeconds with the long cast drops the fraction, so 90.7 seconds after
			// the epoch is stored as 90.
			System.TimeSpan tsp = nowTime - UNIX_TIME;
			string unixTime = ((long)tsp.TotalSeconds).ToString();

			//オートセーブに移る部分
			Obnedor.DataManager dataManager = Obnedor.DataManager.GetDataManager();
			// The save starts at the chapter's file and page with a newly created empty flag
			// dictionary, unlike the end list, which passes the autosave's current Flags.
			dataManager.autoSaveData.setSavePosition(chapterData.chapter, 1, chapterData.filename, chapterData.page, chapterData.title, unixTime, new System.Collections.Generic.Dictionary<string, string>(), true);

			//タイトル画面外でGamePlayへ移行する際の履歴破壊をStartSaveで行っていたが、生データ全消しタイミングのため、ここに移植する
			dataManager.historyData.Delete();
			SceneChange("GameMain");

			return;
		};
		popup.Show();
	}

	/// <summary>
	/// 未読章シーンダイアログを表示
	/// </summary>
	private void OpenNotReadPopup()
	{
		NoReadScenarioPopup popup = PopupBase.Create<NoReadScenarioPopup>();
		popup.Show();    
	}

	/// <summary>
	/// 整形処理
	/// </summary>
	/// <returns>The fairing.</returns>
	/// <param name="target">Target.</param>
	private string Fairing(string target){
		string temp = target;
		// Each <s> tag in the title becomes a single space before the title is put into the popup
		// body.
		temp = temp.Replace(SPACE_TAG, " ");
		return temp;
	}
}
