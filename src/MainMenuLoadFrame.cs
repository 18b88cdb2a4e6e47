/*
 * One save slot. Setting ContinueData redraws the title and date labels, and OnFrame resumes play
 * from the slot by handing it to GameMain through the next-scene parameters.
 */
using UnityEngine;

/// <summary>
/// ロード画面のセーブスロットのフレーム
/// </summary>
public class MainMenuLoadFrame : MonoBehaviour {
	/// <summary>
	/// データが無い時の表題の文字
	/// </summary>
	private const string NO_DATA_TEXT = "-----";

	/// <summary>
	/// 最後の原稿のラベル
	/// </summary>
	[SerializeField]
	private UILabel titleLabel;

	/// <summary>
	/// 保存日時のラベル
	/// </summary>
	[SerializeField]
	private UILabel dateLabel;

	/// <summary>
	/// スロットのデータ
	/// </summary>
	private Obnedor.ContinueData continueData;
	public Obnedor.ContinueData ContinueData {
		get { return continueData; }
		set {
			continueData = value;
			UpdateView();
		}
	}

	/// <summary>
	/// ビュー更新
	/// </summary>
	private void UpdateView() {
		// An uninitialized slot shows "-----" with an empty date, and OnFrame ignores taps on it.
		if (!continueData.isInitialized()) {
			titleLabel.text = NO_DATA_TEXT;
			dateLabel.text = string.Empty;
			return;
		}
		titleLabel.text = continueData.LastText;
		//UNIXタイムから表示
		long unixTime;
		// A numeric DateText counts seconds since 1970 UTC: 86400 becomes 1970/01/02 00:00 before
		// conversion to local time. Any other text is shown unchanged.
		if (long.TryParse(continueData.DateText, out unixTime)) {
			System.DateTime time = new System.DateTime(1970, 1, 1, 0, 0, 0, 0, System.DateTimeKind.Utc).AddSeconds(unixTime).ToLocalTime();
			dateLabel.text = time.ToString("yyyy/MM/dd HH:mm");
		} else {
			dateLabel.text = continueData.DateText;
		}
	}

	/// <summary>
	/// 決定ボタン：このスロットから再開する
	/// </summary>
	public void OnFrame() {
		if (!continueData.isInitialized()) {
			return;
		}
		Obnedor.DataManager dataManager = Obnedor.DataManager.GetDataManager();
		// Stored under PlayContinueData for the GameMain scene to pick up after the scene change.
		dataManager.nextSceneParam["PlayContinueData"] = continueData;

		LoadSceneManager sceneManager = FindObjectOfType<LoadSceneManager>();
		sceneManager.StartSE();
		sceneManager.SceneChange("GameMain", FadeManager.FadeType.Normal);
	}
}
