/*
 * Handover menu. Each button sets the close-finish callback and then closes, deferring the
 * publishing or the opening of the input popup to that callback.
 */
using UnityEngine;

/// <summary>
/// 引き継ぎメニューポップアップ（コード発行／コード入力）
/// </summary>
public class HandOverPopup : AliceBasePopup
{
	/// <summary>
	/// 引き継ぎコード発行
	/// </summary>
	public void OnPublishButton()
	{
		OnCloseFinish = () =>
		{
			FindObjectOfType<AliceSceneBase>().OnPublishHandoverCode();
		};
		OnClose();
	}

	/// <summary>
	/// 引き継ぎコード入力
	/// </summary>
	public void OnInputButton()
	{
		OnCloseFinish = () =>
		{
			HandOverInputPopup popup = PopupBase.Create<HandOverInputPopup>();
			popup.Show();
		};
		OnClose();
	}
}
