/*
 * Takes a serial code for the first campaign whose enableFlg is nonzero and shows that campaign's
 * image. On the send button it passes the campaign and the typed code to
 * OptionSceneManager.OnRegistPresentCode via OnTwoCloseFinish.
 */
using UnityEngine;
using Obnedor;

/// <summary>
/// シリアルコード入力ポップアップ
/// 送る(2つボタンの方)：受付中のキャンペーンに入力したコードを登録する
/// </summary>
public class SerialCodePopup : AliceBasePopup
{
	[SerializeField]
	private UITexture bannerTexture;
	[SerializeField]
	private UIInput codeInput;

	private PresentCampaignlist.Campaign campaign;

	public PresentCampaignlist PresentCampaignlist
	{
		set
		{
			// Find returns null when no campaign is enabled; the banner then keeps its old
			// texture.
			campaign = value.Campaigns.Find(c => c.enableFlg != 0);
			if (campaign != null)
			{
				bannerTexture.mainTexture = campaign.Image;
			}
		}
	}

	/// <summary>
	/// 送る
	/// </summary>
	public override void OnTwoButton()
	{
		// With no enabled campaign the press does nothing.
		if (campaign == null)
		{
			return;
		}
		string code = codeInput.value;
		OnTwoCloseFinish = () =>
		{
			FindObjectOfType<OptionSceneManager>().OnRegistPresentCode(campaign, code);
		};
		base.OnTwoButton();
	}
}
