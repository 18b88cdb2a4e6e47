using UnityEngine;

/// <summary>
/// ゲーム中のメニューポップアップ
/// </summary>
public class GameMenuPopup : AliceBasePopup
{
	/// <summary>
	/// バックログを開くために閉じた
	/// </summary>
	public System.Action OnBackLogClose { get; set; }

	/// <summary>
	/// タイトルへ戻る
	/// </summary>
	public System.Action onMainMenu { get; set; }

	/// <summary>
	/// バックログボタン
	/// </summary>
	public void OnBackLogButton()
	{
		// The backlog opens from the close callback, so it starts only after this popup has
		// finished closing.
		OnCloseFinish = OnBackLogClose;
		OnClose();
	}

	/// <summary>
	/// タイトルへ戻るボタン
	/// </summary>
	public void OnMainMenuButton()
	{
		// Ignores taps during the open animation. onMainMenu runs before the scene change.
		if (!IsOpened)
		{
			return;
		}
		if (onMainMenu != null)
		{
			onMainMenu();
		}
		FindObjectOfType<AliceSceneBase>().SceneChange("Title");
	}
}
