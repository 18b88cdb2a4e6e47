using UnityEngine;
using ScenarioEngine;
using MiniJSON;
using Obnedor.UniLib;

public class FlowchartSceneManager : MainMenuSceneBase {

	/// <summary>
	/// Chapterのスプライトのフォーマット
	/// </summary>
	private const string CHAPTER_NO_SPRITE_NAME = "fl_{0}";

	/// <summary>
	/// フローチャートオブジェクト
	/// </summary>
	[SerializeField]
	private Flowchart flowchart;

	/// <summary>
	/// 第*章スプライト
	/// </summary>
	[SerializeField]
	private UISprite chapterNoSprite;

	/// <summary>
	/// フラグ削除ボタン
	/// </summary>
	[SerializeField]
	private GameObject debugButton;

	/// <summary>
	/// 章ID
	/// </summary>
	private int chapterId;

	/// <summary>
	/// フローチャートオブジェクト
	/// </summary>
	public Flowchart Flowchart {
		get { return flowchart; }
	}

	/// <summary>
	/// 初期化
	/// </summary>
	protected override void Start(){
		base.Start();

		CommonManager cM = CommonManager.GetInstance();
		Obnedor.DataManager manager = cM.GetOptionManager<Obnedor.DataManager>();
		//章IDを受け取る
		if (manager.nextSceneParam.ContainsKey("chapter_id")) 
		{
			// The received id is one below the chapter shown: "0" gives sprite "fl_1" and
			// Create(1).
			chapterId = manager.nextSceneParam["chapter_id"].ToInt(0);
			//役割を終えたので削除
			manager.nextSceneParam.Remove("chapter_id");
		} else {
			//章IDを持っていないということは、フローチャートを出していない状態で呼ばれているということ
			OnBack();
			// With no id the scene goes back to Chapter and builds nothing.
			return;
		} 

		// ビュー更新
		UpdateView();

		// フロー作成
		flowchart.Create(chapterId + 1);
	}
	
	/// <summary>
	/// ビューの更新
	/// </summary>
	public override void UpdateView() {
		base.UpdateView();

		// chapterId 2 shows "fl_3".
		chapterNoSprite.spriteName = string.Format(CHAPTER_NO_SPRITE_NAME, (chapterId + 1));

	}
	
	/// <summary>
	/// 戻る
	/// </summary>
	protected override void OnBack() {
		base.OnBack();
		// Runs after base.OnBack, including when Start finds no chapter id.
		SceneChange("Chapter", FadeManager.FadeType.Normal);
	}

	public void OnClickDeleteClearFlagButton() {
	}
}
