/*
 * Drives the title screen. Start plays the BGM and enables touch effects, quits through a popup
 * when no UUID is available, and otherwise starts a request chain. That chain runs main status,
 * then the view update, then main news, then the title animation and the continue-flag check, with
 * each step continuing even when the one before it failed. Three flags gate taps: isAnimationSkip
 * makes the next tap fast-forward the animation, isTouchPermission opens tapping once the
 * animation ends, and isPressDisplay blocks a repeated scene change.
 */
using System;
using UnityEngine;
using Obnedor;
using Obnedor.UniLib;

public partial class TitleSceneManager : AliceSceneBase
{
	[Serializable]
	public class animationSkip
	{
		public GameObject	animDestroyObject;
		public float		animSkipDelay;
	}

	[SerializeField] GameObject topButtons;
	[SerializeField] InfoView infoView;
	[SerializeField] TweenAlpha lightAlpha;
	[SerializeField] GameObject[] animationObjects;
	[SerializeField] animationSkip[] animSkipInfo;

	bool isPressDisplay = false;
	bool isTouchPermission = false;
	bool isAnimationSkip = false;
	
	private void Start()
	{
		PlayBGM();
		EnableTouchEffect();

		string uuid = MobaFramework.GetUUID();

		// UUIDが正しく取得できなければアプリを終了する
		if (string.IsNullOrEmpty (uuid)) {
			TwoButtonPopup popup = PopupBase.Create<TwoButtonPopup>();
			popup.SetTexts(Localization.Get("error"), Localization.Get("error_text_uuid"));
			popup.SetButtonOk(()=> {
				Application.Quit();
			});
			popup.Show();
			return;
		}

		SendMainStatus();
	}

	private void Update()
	{
		// Escape opens the quit popup only when no other popup is showing.
		if(Input.GetKeyDown( KeyCode.Escape ) && IsShowPopup() == false)
		{
			OpenQuitPopup();
		}
	}

	private void UpdateView()
	{
		DataManager manager = DataManager.GetDataManager ();
		SystemSaveData systemData = manager.systemSaveData;

		// The buttons are only ever shown here, never hidden.
		if(systemData.IsContinueGame == true)
		{
			topButtons.SetActive(true);
		}
	}

	private void EnableTouchEffect()
	{
		TouchEffectManager touchEffectManager = commonManager.GetOptionManager<TouchEffectManager>();
		touchEffectManager.EnableTouchEffect(true);
	}

	private void PlayBGM()
	{
		BGMManager bgmManager = commonManager.bgmManager;

		bgmManager.PlayBGM(BGMManager.BGMType.Title, true);
	}

	private bool IsShowPopup()
	{
		PopupPanel popupPanel = PopupBase.GetPopupRoot().GetComponent<PopupPanel> ();

		return popupPanel.IsExistPopup();
	}

	private bool IsOldAppVersion()
	{
		return MFRequest.LastAppVersionResult == "ng";
	}

	//**********************************************************
	// Event
	//**********************************************************

	public void OnDisplay()
	{
		// While the animation is skippable, a tap only fast-forwards it.
		if(isAnimationSkip == true)
		{
			TweenSkip();
			isAnimationSkip = false;
			return;
		}
		if(IsShowPopup() == true) { return; }
		if(isTouchPermission == false) { return; }
		if(isPressDisplay == true) { return; }

		// Set before the branch so that repeated taps cannot trigger a second scene change.
		isPressDisplay = true;

		DataManager manager = DataManager.GetDataManager();
		SystemSaveData systemData = manager.systemSaveData;

		if(systemData.IsContinueGame == true)
		{
			SceneChange("MainMenu", FadeManager.FadeType.Normal);
		}
		else
		{
			HandOverInputFirstPopup popup = PopupBase.Create<HandOverInputFirstPopup>();
			popup.IsDisableDisplayTouch = true;
			popup.IsDisableBackKey = true;
			popup.Show();

			// Cleared on the popup path so the screen can be tapped again after the popup.
			isPressDisplay = false;
		}
	}

	public void OnAppliListButton()
	{
		OpenWebPage.AppliList();
	}

	public void OnHandoverButton()
	{
		OpenHandOverPopup();
	}

	public void OnDebugButton()
	{
		SceneChange("DebugScene", FadeManager.FadeType.Normal);
	}

	private void OpenHandOverPopup()
	{
		HandOverPopup popup = PopupBase.Create<HandOverPopup>();
		popup.Show();
	}

	private void OpenQuitPopup()
	{
		AliceBasePopup popup = PopupBase.Create<AliceBasePopup> ();
		popup.Title = Localization.Get ("popup_quit_title");
		popup.Body = Localization.Get ("popup_quit_text");
		popup.OnTwoCloseStart = () => {
			Application.Quit();
		};
		popup.Show();
	}

	private void OpenAppNewVersionPopup()
	{
		AliceBasePopup popup = PopupBase.Create<AliceBasePopup> ();
		popup.Title = Localization.Get ("info");
		popup.Body = Localization.Get ("popup_app_new_version_body");
		popup.OnTwoCloseFinish = () => {
			OpenWebPage.UpdateApp();
		};
		popup.Show();
	}

	//**********************************************************
	// 通信処理
	//**********************************************************
	private void SendMainStatus(bool resetHandover = false)
	{
		Indicator.Show();

		try
		{
			// Passing true requests save data. Start calls this without arguments, so
			// resetHandover is false there.
			CommunicationUtil.MainStatus((MFRequestData result) => {

				try
				{
					MainStatus mainStatus = new MainStatus(result);
					DataManager manager = DataManager.GetDataManager();

					manager.ParseJSON(ObnedorTools.ToSimpleDictionary(result.data));

					if(resetHandover == true)
					{
						MobaFramework.ResetKeychainHandoverCode();
					}

					infoView.MainStatus = mainStatus;
				}
				catch(Exception e)
				{
					// A failure while parsing is only logged; the view update and news request
					// below still run.
					DeviceConsole.Log("-SH-:Exception " + e);
				}

				UpdateView();
				SendMainNews();
			}, true);
		}
		catch(Exception e)
		{
			DeviceConsole.Log("-SH-:Exception " + e);
	
			UpdateView();
			SendMainNews();
		}
	}

	private void SendMainNews()
	{
		Indicator.Show();

		CommunicationUtil.MainNews((MFRequestData result) =>
		{
			try
			{
				MainNews mainNews = new MainNews(result);
				infoView.MainNews = mainNews;
				infoView.PreCreateNews();

				// アプリのバージョンが古い場合はポップアップを開く
				if (IsOldAppVersion()) {
					OpenAppNewVersionPopup();
				}
			}
			catch(ArgumentException)
			{
				infoView.MainNews = new MainNews();
				// アプリのバージョンが古い場合はポップアップを開く
				if (IsOldAppVersion()) {
					OpenAppNewVersionPopup();
				}
			}
			catch(Exception e)
			{
				DeviceConsole.Log("-SH-:Exception " + e);
			}

			// Reached after every outcome above, so the indicator always stops and the animation
			// always starts.
			Indicator.Stop();
			PlayAnimation();
			ContinueGameSetting();
		});
	}

	// 引継ぎ情報が引継がれたときにコンティニュー状態にする
	private void ContinueGameSetting()
	{
		DataManager manager = DataManager.GetDataManager();

		// The flag is consumed once: continue state is set and the key is removed so a later title
		// visit does not repeat it.
		if(manager.nextSceneParam.ContainsKey("IsContinueGame") == true)
		{
			SystemSaveData systemData = manager.systemSaveData;
			systemData.SetContinueGameFlg(true);
			manager.nextSceneParam.Remove("IsContinueGame");
			UpdateView();
		}
	}

	private void PlayAnimation()
	{
		foreach(GameObject animationObject in animationObjects)
		{
			UITweener[] components = animationObject.GetComponents<UITweener>();

			foreach(UITweener component in components)
			{
				component.enabled = true;
			}
		}

		// Set after the tweens are enabled, so the next tap skips instead of proceeding.
		isAnimationSkip = true;
	}

	public void OnFinishLightAnimation()
	{
		// After this point taps are no longer treated as skips.
		lightAlpha.enabled = true;
		isAnimationSkip = false;
	}

	public void OnFinishTitleAnimation()
	{
		infoView.ShowNews();
		isTouchPermission = true;
	}

	void TweenSkip()
	{
		foreach(animationSkip anim in animSkipInfo)
		{
			UITweener[] components = anim.animDestroyObject.GetComponents<UITweener>();
			foreach (UITweener component in components)
			{
				// Only enabled, play-once tweens are affected; looping tweens keep running.
				if(component.enabled && component.style == UITweener.Style.Once)
				{
				if(anim.animSkipDelay == -1f)
				{
					component.enabled = false;
					// Sample(1f, true) applies the tween's end state immediately.
					component.Sample(1f, true);
				}
				else
				{
					component.delay = anim.animSkipDelay;
					component.ResetToBeginning();
				}
				}
			}
		}

		if(lightAlpha.enabled)
		{
			lightAlpha.enabled = false;
		}

		// Objects marked -1 are hidden only after all their tweens have been snapped.
		foreach(animationSkip anim in animSkipInfo)
		{
			if(anim.animSkipDelay == -1f)
			{
				anim.animDestroyObject.SetActive(false);
			}
		}

		// Same end state as OnFinishTitleAnimation: news shown and taps permitted.
		infoView.ShowNews();
		isTouchPermission = true;
		isAnimationSkip = false;
	}
}
