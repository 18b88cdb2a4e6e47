/*
 * Shows one ending entry and starts play from it once it has been reached. Setting EndlistData
 * redraws at once: the type label is always filled, while the title and the cleared frame appear
 * only when the entry's flag exists in the game root data. Otherwise the title shows the
 * placeholder text. OnFrame checks the same flag, then writes an autosave at the ending's chapter,
 * file and page and deletes history. It then stops the BGM and moves to GameMain with the Normal
 * fade.
 */
using UnityEngine;

[RequireComponent(typeof(UISprite))]
public class MainMenuEndListFrame : MonoBehaviour {
	/// <summary>
	/// クリア済みの時のフレームスプライト名
	/// </summary>
	private const string CLEAR_FRAME_SPRITE_NAME = "selected_endlist_button";

	/// <summary>
	/// デフォルトの表題の文字
	/// </summary>
	private const string DEFAULT_TEXT = "?????";

	/// <summary>
	/// 表題のラベル
	/// </summary>
	[SerializeField]
	private UILabel typeLabel;

	/// <summary>
	/// サブタイトルのラベル
	/// </summary>
	[SerializeField]
	private UILabel titleLabel;

	/// <summary>
	/// エンドリストのデータ
	/// </summary>
	private Obnedor.EndlistData.Data endlistData;
	/// <summary>
	/// The setter draws immediately, so it must be used after typeLabel and titleLabel are
	/// assigned.
	/// </summary>
	public Obnedor.EndlistData.Data EndlistData {
		get { return endlistData; }
		set {
			endlistData = value;
			UpdateView();
		}
	}

	/// <summary>
	/// ビュー更新
	/// </summary>
	private void UpdateView() {
		//種類の設定
		typeLabel.text = EndlistData.type;
		//フラグが存在するか
		Obnedor.DataManager dataManager = Obnedor.DataManager.GetDataManager();
		Obnedor.GameRootData rootData = dataManager.gameRootData;
		// An unreached entry does not reset the frame sprite, so a reused object keeps its
		// previous frame.
		if (rootData.IsFlagExist(EndlistData.flag)) {
			//サブタイトルの設定
			titleLabel.text = EndlistData.title;
			//クリアスプライトの設定
			UISprite sprite = GetComponent<UISprite>();
			sprite.spriteName = CLEAR_FRAME_SPRITE_NAME;
		} else {
			//サブタイトルの設定
			titleLabel.text = DEFAULT_TEXT;
		}
	}

	/// <summary>
	/// 決定ボタン
	/// </summary>
	public void OnFrame() {
		//フラグが存在するか
		Obnedor.DataManager dataManager = Obnedor.DataManager.GetDataManager();
		Obnedor.GameRootData rootData = dataManager.gameRootData;
		// Taps on unreached entries do nothing.
		if (rootData.IsFlagExist(EndlistData.flag)) {
			//セーブデータ格納
			SetSaveData();
			//BGMの停止
			StopBGM();
			//シーン移動
			EndlistSceneManager sceneManager = FindObjectOfType<EndlistSceneManager>();
			sceneManager.SceneChange("GameMain", FadeManager.FadeType.Normal);
		}
	}

	/// <summary>
	/// オートセーブの格納
	/// </summary>
	private void SetSaveData() {
		//データ取得
		Obnedor.DataManager dataManager = Obnedor.DataManager.GetDataManager();
		// The autosave's current Flags are passed back into setSavePosition, so the new position
		// keeps the existing flags.
		Obnedor.ContinueData continueData = dataManager.autoSaveData;
		//UNIXタイム取得
		System.DateTime univStart = new System.DateTime(1970, 1, 1, 0, 0, 0, 0);
		System.DateTime nowTime = System.DateTime.Now.ToUniversalTime ();
		System.TimeSpan tsp = nowTime - univStart;
		// Truncating with the long cast keeps whole seconds since the epoch, dropping the
		// fraction.
		string unixTime = ((long)tsp.TotalSeconds).ToString();

		//オートセーブ
		continueData.setSavePosition(
			EndlistData.chapter,
			1,
			EndlistData.filename,
			EndlistData.page,
			EndlistData.title,
			unixTime,
			continueData.Flags,
			true
		);

		//タイトル画面外でGamePlayへ移行する際の履歴破壊をStartSaveで行っていたが、生データ全消しタイミングのため、ここに移植する
		dataManager.historyData.Delete();
	}

	/// <summary>
	/// BGM停止処理
	/// </summary>
	private void StopBGM() {
		Obnedor.UniLib.BGMManager manager = CommonManager.GetInstance().bgmManager;
		manager.StopBGM(false);
	}
}
