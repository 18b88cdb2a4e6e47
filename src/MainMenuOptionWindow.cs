using UnityEngine;

/// <summary>
/// オプション画面のウィンドウ
/// </summary>
public class MainMenuOptionWindow : MonoBehaviour
{
	/// <summary>
	/// サウンドON の表示
	/// </summary>
	[SerializeField]
	private GameObject soundOnMark;

	/// <summary>
	/// バイブON の表示
	/// </summary>
	[SerializeField]
	private GameObject vibrateOnMark;

	/// <summary>
	/// 設定の表示を更新
	/// </summary>
	public void UpdateView()
	{
		// The marks mirror the current system save data, so call this again after a setting
		// changes.
		var systemSaveData = Obnedor.DataManager.GetDataManager().systemSaveData;
		soundOnMark.SetActive(systemSaveData.Sound);
		vibrateOnMark.SetActive(systemSaveData.Vibrate);
	}

	/// <summary>
	/// 閉じる時に設定を保存する
	/// </summary>
	public void OnClose()
	{
		// Settings are written to storage only when the window closes.
		Obnedor.DataManager.GetDataManager().WriteSaveData();
	}
}
