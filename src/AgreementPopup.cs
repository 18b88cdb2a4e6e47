/*
 * Agreement popup built on AliceBasePopup, with a one-button or two-button layout chosen through
 * IsFirst. Accepting saves the continue-game flag and opens the hand-over input popup once the
 * close animation ends. Closing it any other way on the Title scene opens a warning popup; the
 * warning's two-button action quits the app, and its normal close asks the title scene to reopen
 * this popup.
 */
using ScenarioEngine;
using Obnedor;
using UnityEngine;

public class AgreementPopup : AliceBasePopup
{
	[SerializeField]
	GameObject oneButtonView;

	[SerializeField]
	GameObject twoButtonView;

	public bool IsFirst
	{
		set
		{
			UpdateView( value );
		}
	}

	/// <summary>
	/// True shows only the two-button view, false only the one-button view; there is no getter, so
	/// the choice lives only in which view is active.
	/// </summary>
	private void UpdateView( bool isFirst )
	{
		oneButtonView.SetActive(!isFirst);
		twoButtonView.SetActive(isFirst);
	}

	public override void OnTwoButton()
	{
		var manager = Obnedor.DataManager.GetDataManager();
		var systemSaveData = manager.systemSaveData;
		systemSaveData.SetContinueGameFlg( true );
		
		// This goes through base.OnClose, not base.OnTwoButton, so OnCloseFinish rather than
		// OnTwoCloseFinish carries the follow-up.
		OnCloseFinish = () =>
		{
			OpenHandOverPopup();
		};
		
		base.OnClose();
	}
	
	public override void OnClose()
	{
		OnCloseFinish = () =>
		{
			if (Application.loadedLevelName == "Title")
			{
				OpenDissentPopup();
			}
		};
		
		base.OnClose();
	}
	
	private void OpenDissentPopup()
	{
		var popup = PopupBase.Create<AliceBasePopup>();
		popup.Title = Localization.Get("warning");
		popup.Body = Localization.Get("popup_warning_text");
		popup.IsDisableDisplayTouch = true;
		popup.IsDisableBackKey = true;
		popup.OnTwoCloseStart = () =>
		{
			Application.Quit();
		};
		popup.OnCloseFinish = () =>
		{
			// SendMessage fails if no TitleSceneManager is in the scene.
			var titleScene = FindObjectOfType<TitleSceneManager>();
			titleScene.SendMessage("OpenAgreementPopup");
		};
		popup.Show();
	}
	
	private void OpenHandOverPopup()
	{
		var popup = PopupBase.Create<HandOverInputFirstPopup>();
		popup.IsDisableDisplayTouch = true;
		popup.IsDisableBackKey = true;
		popup.Show();
	}
}
