/*
 * Option screen: its buttons open web pages and the hand-over popup, restore purchases, request an
 * inquiry code, and redeem serial codes. Serial codes take three steps: fetch the campaign list,
 * download every campaign's banner, then show the serial code popup. Its registration calls back
 * into OnRegistPresentCode. Each server call shows the Indicator and hides it on both success and
 * error. Failures show an error popup using the server message or a message derived from the error
 * type.
 */
using System;
using UnityEngine;
using System.Collections;
using Obnedor;
using ScenarioEngine;

// ---
// オプション画面
// ---
public class OptionSceneManager : MainMenuSceneBase
{
	const int DOWNLOAD_RETRY_COUNT = 3;

	[SerializeField]
	MainMenuOptionWindow window;
	
	[SerializeField]
	UILabel			MemberIDLabel;
	
	/// <summary>
	// Use this for initialization.
	protected override void Start ()
	{
		base.Start();
		
		if( MemberIDLabel != null )
		{
			MemberIDLabel.text = MFRequest.LastMemberId;
			// The member ID text is filled, but its parent object is hidden, so it does not show.
			MemberIDLabel.gameObject.transform.parent.gameObject.SetActive( false );
		}
		
		// リソースダウンロード完了。
		if( SceneLoader.GetParams<bool> (Define.SCENE_PARAMS.LOADING_END) )
		{
			var popup = PopupBase.Create<TwoButtonPopup>();
			popup.SetTexts( Localization.Get("option_resource_download_done_title"), Localization.Get ("option_resource_download_done") );
			popup.SetButtonOk(() =>
			{
				popup.Close();
			});
			popup.Show();
		}
	}
	
	public override void UpdateView()
	{
		base.UpdateView();
		window.UpdateView();
	}
	
	/// <summary>
	/// 戻る
	/// </summary>
	protected override void OnBack()
	{
		base.OnBack();
		
		// The window is closed before the scene change to MainMenu starts.
		window.OnClose();
		
		SceneChange("MainMenu", FadeManager.FadeType.Normal, null );
	}
	
	/// <summary>
	/// 遊び方ボタン
	/// </summary>
	public void OnOperationButton()
	{
		OpenWebPage.UserGuide();
	}
	
	/// <summary>
	/// シリアルコード入力ボタン
	/// </summary>
	public void OnInputSerialCodeButton()
	{
		// プレゼントキャンペーン取得
		SendPresentCampaignlist();
	}
	
	public void OnRegistPresentCode( PresentCampaignlist.Campaign campaign, string code )
	{
		SendPresentRegistcode( campaign, code );
	}
	
	/// <summary>
	/// 引き継ぎボタン
	/// </summary>
	public void OnHandoverButton()
	{
		// ハンドオーバーに移行
		OpenHandoverPopup();
	}
	
	/// <summary>
	/// 問い合わせボタン
	/// </summary>
	public void OnInquiryButton()
	{
		SendUserInquirycode();
	}
	
	/// <summary>
	/// アイテム復元ボタン
	/// </summary>
	public void OnRestoreItemButton()
	{
		var controller = GetComponent<ShopRestoreController>();
		// First callback runs on restore success and returns to MainMenu; the second, for failure,
		// does nothing.
		controller.StartRestoreStoreKit(() =>
		{
			SceneChange("MainMenu", FadeManager.FadeType.Normal, null );
		}, () =>
		{
			// nop
		});
	}
	
	/// <summary>
	/// 利用規約ボタン
	/// </summary>
	public void OnAgreementButton()
	{
		OpenWebPage.Agreement();
	}
	
	/// <summary>
	/// 公式サイトボタン
	/// </summary>
	public void OnOfficialSiteButton()
	{
		OpenWebPage.OfficialSite();
	}
	#region SendRequest
	private void OpenSerialCodePopup( PresentCampaignlist presentCampaignlist )
	{
		var popup = PopupBase.Create<SerialCodePopup>();
		popup.Show();
		popup.PresentCampaignlist = presentCampaignlist;
	}
	
	private void OpenSuccessPresentCodePopup()
	{
		var popup = PopupBase.Create<AliceBasePopup>();
		popup.Title = Localization.Get("popup_success_present_code_title");
		popup.Body = Localization.Get("popup_success_present_code_body");
		popup.ShowOneButton();
		popup.Show();
	}
	
	private void OpenHandoverPopup()
	{
		var popup = PopupBase.Create<HandOverPopup>();
		popup.Show();		
	}
	
	private void OpenAgreementPopup()
	{
		var popup = PopupBase.Create<AgreementPopup>();
		popup.IsFirst = false;
		popup.Show();		
	}
	
	private void SendPresentCampaignlist()
	{
		Indicator.Show(90f);
		CommunicationUtil.PresentCampaignlist( (result) => 
		{
			try
			{
				var presentCampaignlist = new PresentCampaignlist(result);
				
				// On success the Indicator stays shown; DownloadBanner stops it after the last
				// banner.
				StartCoroutine( DownloadBanner(presentCampaignlist) );
			}
			catch (Exception ex)
			{
				// The server's message is preferred; an empty one falls back to a message for the
				// error type.
				string msg = result.errorMessage;
				if (string.IsNullOrEmpty(msg))
				{
					msg = CommunicationUtil.GetErrorMessage(result.errorType);
				}
				PopupUtil.OpenOneButtonErrorPopup(null, msg);
				Indicator.Stop();
				DeviceConsole.Log( "-SH-:Exception " + ex );
			}
		});
	}
	
	private IEnumerator DownloadBanner( PresentCampaignlist presentCampaignlist )
	{
		Indicator.Show(90f);
		foreach( var campaign in presentCampaignlist.Campaigns )
		{
			// Each banner gets up to 3 tries; success sets the counter to -1 to leave the loop,
			// and a banner failing all three is left without an image.
			var retryCnt = DOWNLOAD_RETRY_COUNT;
			while(retryCnt > 0)
			{
				// ファイル名が返却されない場合は画像URL/キャンペーンID-画像.pngでダウンロードに行く。
				string image_url 	= DataManager.URL_PresentImage + (string.IsNullOrEmpty(campaign.campaignImage) ? campaign.campaignId + ".png" : campaign.campaignImage);
				var www = new WWW( image_url );
				yield return www;
				
				if (string.IsNullOrEmpty(www.error))
				{
					campaign.Image = www.texture;
					retryCnt = -1;
				}
				else{
					retryCnt--;
				}
				www.Dispose();
			}
		}
		Indicator.Stop();
		
		OpenSerialCodePopup(presentCampaignlist);
	}
	
	private void SendUserInquirycode()
	{
		Indicator.Show(90f);
		CommunicationUtil.UserInquirycode( (result) => 
		{
			try
			{
				var inquirycode = new UserInquirycode(result);
				
				var code = inquirycode.Code;
				// "-E" is appended to the code when BackDL.IsResourceDownloadCache returns false.
				if (!BackDL.IsResourceDownloadCache())
				{
					code += "-E";
				}
				OpenWebPage.Help(code);
			}
			catch (Exception ex)
			{
				string msg = result.errorMessage;
				if (string.IsNullOrEmpty(msg))
				{
					msg = CommunicationUtil.GetErrorMessage(result.errorType);
				}
				PopupUtil.OpenOneButtonErrorPopup(null, msg);
				DeviceConsole.Log( "-SH-:Exception " + ex );
			}
			Indicator.Stop();
		});
	}
	
	private void SendPresentRegistcode( PresentCampaignlist.Campaign campaign, string code )
	{
		Indicator.Show(90f);
		CommunicationUtil.PresentRegistcode( campaign.campaignId, code, (result) => 
		{
			try
			{
				// Only whether the constructor throws matters; a throw sends control to the error
				// branch.
				var mainStatus = new MainStatus(result);
				
				OpenSuccessPresentCodePopup();
			}
			catch (Exception ex)
			{
				try
				{
					// 特定のステータスコードの場合は画面遷移のないエラー表示
					if( result.responseCode == "4161" ||
						result.responseCode == "4162" ||
						result.responseCode == "4163" ||
						result.responseCode == "4164" ||
						result.responseCode == "4165" ||
						result.responseCode == "4166"
						)
					{
						var msg = CommunicationUtil.GetConnectionErrorMessage(result, false);
						PopupUtil.OpenOneButtonErrorPopup(null, msg);
					}
					// 通信エラーなどのエラー表示
					else{
						// カスタムポップアップを使いたいので、プレゼントコードを受け取るためにちょっとイレギュラーな処理。
						PopupUtil.OpenConnectionErrorPopup(result, () =>
						{
							SendPresentRegistcode( campaign, code );
						});
					}
				}
				catch (Exception)
				{				
					// 通信エラー(apiResponseCode)の場合
					PopupUtil.OpenOneButtonErrorPopup(null, Localization.Get("error_text_network_connection"));
				}
				
				DeviceConsole.Log( "-SH-:Exception " + ex );
			}
			Indicator.Stop();
		});
	}
	#endregion
}
