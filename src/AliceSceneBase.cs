/*
 * Holds the scene-level behaviour shared by derived scenes: on Awake it fetches the shared
 * CommonManager, and it offers scene changes that fade out before asking SceneLoader to switch
 * scenes. Publishing a handover code runs SendMainStatus, which parses the server status into
 * DataManager and then starts OnHandoverCode; that coroutine waits for RestorePopup and then calls
 * SendHandoverCode, which stores the code and shows it. Registering a code runs
 * SendHandoverRegist, which on success clears the lock, resets local data and shows a popup that
 * returns to Title. Logged errors and exceptions open a system error popup.
 */
using UnityEngine;
using System.Collections;
using Obnedor;
using Obnedor.UniLib;
using System.Collections.Generic;

public class AliceSceneBase : SceneManagerBase
{
	#region プロパティ

	//共通クラス
	private CommonManager _commonManager;
	/// <summary>
	/// Assigned only in Awake, so derived code reading it before this object's Awake has run gets
	/// null.
	/// </summary>
	protected CommonManager commonManager { get { return _commonManager; } private set { _commonManager = value; } }

	#endregion



	#region MonoBehaviour 関数

	/// <summary>
	/// Runs InitializeScene early so commonManager is ready for derived code that runs in Start or
	/// later.
	/// </summary>
	private void Awake()
	{
		//初期化
		InitializeScene();
	}

	#endregion

	#region プライベート 関数

	//初期化
	private void InitializeScene()
	{
		commonManager = CommonManager.GetInstance();
	}

	#endregion

	#region SceneChange

	/// <summary>
	/// The coroutine belongs to this component, so SceneLoader is only called after
	/// FadeManager.FadeOut finishes, and both steps run in that order.
	/// </summary>
	public void SceneChange(string next_scene, FadeManager.FadeType type = FadeManager.FadeType.Normal, Dictionary<Define.SCENE_PARAMS, object> scene_params = null)
	{
		StartCoroutine(SceneChangeInternal(next_scene, type, scene_params));
	}

	/// <summary>
	/// Lets any MonoBehaviour host the fade and load coroutine, so callers that do not derive from
	/// this class can change scenes the same way.
	/// </summary>
	public static void SceneChangeStatic(MonoBehaviour obj, string next_scene, FadeManager.FadeType type = FadeManager.FadeType.Normal, Dictionary<Define.SCENE_PARAMS, object> scene_params = null)
	{
		obj.StartCoroutine(SceneChangeStaticInternal(obj, next_scene, type, scene_params));
	}
	
	private IEnumerator SceneChangeInternal(string next_scene, FadeManager.FadeType type = FadeManager.FadeType.Normal, Dictionary<Define.SCENE_PARAMS, object> scene_params = null)
	{
		
		yield return StartCoroutine(FadeManager.FadeOut(type));

		// The load is requested only once the fade-out has completed, so the screen is already
		// faded when the scene switch starts.
		SceneLoader.StartSceneChange(next_scene, SceneLoader.LoadType.Change, scene_params);
		
		yield return null;
	}
	
	private static IEnumerator SceneChangeStaticInternal(MonoBehaviour obj, string next_scene, FadeManager.FadeType type = FadeManager.FadeType.Normal, Dictionary<Define.SCENE_PARAMS, object> scene_params = null)
	{
		yield return obj.StartCoroutine(FadeManager.FadeOut(type));
		
		SceneLoader.StartSceneChange(next_scene, SceneLoader.LoadType.Change, scene_params);

		yield return null;
	}

	#endregion

	#region 引継ぎ

	/// <summary>
	/// 引き継ぎコード発行
	/// </summary>
	public void OnPublishHandoverCode()
	{
		SendMainStatus();
	}

	/// <summary>
	/// 引き継ぎ
	/// </summary>
	/// <param name="handoverCode"></param>
	/// <param name="isNewUser"></param>
	public void OnHandover(string handoverCode, bool isNewUser)
	{
		SendHandoverRegist(handoverCode, isNewUser);
	}

	/// <summary>
	/// 引き継ぎコード発行
	/// </summary>
	/// <returns></returns>
	private IEnumerator OnHandoverCode()
	{
		// The restore search must finish and its popup be destroyed before the handover code
		// request is sent.
		yield return StartCoroutine(RestoreData());
		SendHandoverCode();
	}

	/// <summary>
	/// リストア情報を取得
	/// </summary>
	/// <returns></returns>
	private IEnumerator RestoreData()
	{
		// リストア用情報検索処理実行（リストア検索完了までなんもしない）
		RestorePopup RP = RestorePopup.Create(gameObject, false, true, false);
		// Polls once per frame until the popup reports it has finished; there is no time limit on
		// the wait.
		while (!RP.isFinish())
		{
			yield return null;
		}

		RP.DestroyObject();
	}

	/// <summary>
	/// 引き継ぎ情報入力ポップアップ
	/// </summary>
	private void OpenHandOverPopup(bool isNewUser)
	{
		// The variable has the first-input popup type, so HandOverInputPopup must derive from
		// HandOverInputFirstPopup for the other branch to compile.
		HandOverInputFirstPopup popup;
		if (isNewUser)
		{
			popup = PopupBase.Create<HandOverInputFirstPopup>();
		}
		else
		{
			popup = PopupBase.Create<HandOverInputPopup>();
		}
		// New users cannot dismiss the input popup by touching outside it or by pressing the back
		// key.
		if (isNewUser)
		{
			popup.IsDisableDisplayTouch = true;
			popup.IsDisableBackKey = true;
		}
		popup.Show();
	}

	/// <summary>
	/// 引き継ぎコード取得ポップアップ
	/// </summary>
	/// <param name="handoverCode"></param>
	private void OpenHandOveringPopup(HandoverCode handoverCode)
	{
		HandOveringPopup popup = PopupBase.Create<HandOveringPopup>();
		popup.HandoverCode = handoverCode;
		popup.Show();
	}

	/// <summary>
	/// 引き継ぎ完了ポップアップ
	/// </summary>
	private void OpenFinishHandOverPopup()
	{
		AliceBasePopup popup = PopupBase.Create<AliceBasePopup>();
		popup.Title = Localization.Get("handover");
		popup.Body = Localization.Get("popup_handover_finish_body");
		popup.IsDisableDisplayTouch = true;
		popup.IsDisableBackKey = true;
		// Closing this popup always leads to the Title scene with the default Normal fade.
		popup.OnCloseStart = delegate
		{
			SceneChange("Title");
		};
		popup.ShowOneButton();
		popup.Show();
	}

	/// <summary>
	/// 引き継ぎ処理 引き継ぎコード取得用情報送信処理
	/// </summary>
	private void SendMainStatus()
	{
		Indicator.Show(90f);
		CommunicationUtil.MainStatus((result) =>
		{
			try
			{
				// Any exception thrown while building MainStatus or parsing the data into
				// DataManager goes to the catch block, so the restore step never starts.
				MainStatus mainStatus = new MainStatus(result);
				DataManager dm = DataManager.GetDataManager();
				dm.ParseJSON(ObnedorTools.ToSimpleDictionary(result.data));
				StartCoroutine(OnHandoverCode());
			}
			catch (System.Exception e)
			{
				// Prefers the server's message and falls back to a generic text chosen by
				// errorType when that message is null or empty.
				string msg = result.errorMessage;
				if (string.IsNullOrEmpty(msg))
				{
					msg = CommunicationUtil.GetErrorMessage(result.errorType);
				}
				PopupUtil.OpenOneButtonErrorPopup(null, msg);
				// The indicator is stopped only on failure here; on success it stays up through
				// the restore wait, and SendHandoverCode shows it again and stops it.
				Indicator.Stop();
				DeviceConsole.Log("-SH-:Exception " + e);
			}
		});
	}

	/// <summary>
	/// 引き継ぎ処理 引き継ぎコード取得結果
	/// 引き継ぎロック と 引き継ぎコード保持 を行う。
	/// 引き継ぎロックがあればポップアップ。
	/// </summary>
	private void SendHandoverCode()
	{
		Indicator.Show(90f);
		CommunicationUtil.HandoverCode((result) =>
		{
			try
			{
				HandoverCode handoverCode = new HandoverCode(result);
				DataManager dm = DataManager.GetDataManager();
				SystemSaveData systemSave = dm.systemSaveData;
				// The lock is switched on before the code is saved; the popup opens only if
				// HandoverLock then reads true.
				systemSave.HandoverLockON();
				systemSave.SetHandoverCode(handoverCode.Code);
				if (systemSave.HandoverLock)
				{
					OpenHandOveringPopup(handoverCode);
				}
			}
			catch (System.Exception e)
			{
				// Retrying calls SendHandoverCode again, which shows the indicator again and
				// repeats the whole request.
				PopupUtil.OpenConnectionErrorPopup(result, () =>
				{
					SendHandoverCode();
				});
				DeviceConsole.Log("-SH-:Exception " + e);
			}
			// Runs after either branch, so the indicator closes on both success and failure.
			Indicator.Stop();
		});
	}

	/// <summary>
	/// 引き継ぎ処理 引き継ぎ処理結果
	/// 引き継ぎロック の解除 と ローカルデータ削除、初期化処理 を行う。
	/// 通信エラーがあればポップアップ。
	/// </summary>
	/// <param name="handoverCode"></param>
	/// <param name="isNewUser"></param>
	private void SendHandoverRegist(string handoverCode, bool isNewUser)
	{
		Indicator.Show(90f);
		CommunicationUtil.HandoverRegist(handoverCode, (result) =>
		{
			try
			{
				MainStatus mainStatus = new MainStatus(result);
				DataManager dm = DataManager.GetDataManager();
				SystemSaveData systemSave = dm.systemSaveData;
				// On success the lock is cleared first, then local data is deleted and
				// re-initialised, so nothing from the old account remains.
				systemSave.HandoverLockOFF();
				//ローカルデータ削除
				dm.DeleteParameters();
				//データ初期化
				dm.initParameters();
				//サンプルが走らないように設定
				dm.nextSceneParam.Add("IsContinueGame", string.Empty);
				OpenFinishHandOverPopup();
			}
			catch (System.Exception e)
			{
				try
				{
					// For response code 4141, the error popup reopens the code input popup so the
					// user can enter the code again. Any other failure offers a retry of the same
					// registration with the same arguments.
					if (result.responseCode == "4141")
					{
						string message = CommunicationUtil.GetConnectionErrorMessage(result, true);
						//エラーポップアップ表示
						PopupUtil.OpenOneButtonErrorPopup(() =>
						{
							OpenHandOverPopup(isNewUser);
						}, message);
					}
					else
					{
						//エラーポップアップ表示
						PopupUtil.OpenConnectionErrorPopup(result, () =>
						{
							SendHandoverRegist(handoverCode, isNewUser);
						});
					}
				}
				catch (System.NullReferenceException)
				{
					// A NullReferenceException while building either popup falls back to a fixed
					// localized network error that has no follow-up action.
					PopupUtil.OpenOneButtonErrorPopup(null, Localization.Get("error_text_network_connection"));
				}
				DeviceConsole.Log("-SH-:Exception " + e);
			}
			Indicator.Stop();
		});
	}
	#endregion

	//捕らえられなかったエラーを捕まえる
	protected override void OnLogCallback(string condition, string stackTrace, UnityEngine.LogType type)
	{
		// Only Error and Exception log entries get past this point; warnings and plain logs are
		// ignored.
		if (type != LogType.Exception && type != LogType.Error)
		{
			return;
		}
		//環境問題っぽいのと、特に処理に影響を与えないので問題無し
		if (condition.IndexOf("EGL_BAD_NATIVE_WINDOW") != -1)
		{
			return;
		}
		Debug.Log("message show condition");
		
		// The popup opens after a 0.5 second delay, and its OK button only closes it.
		ScenarioEngine.Utility.Delay(
		0.5f,
		()=>{
		TwoButtonPopup popup = PopupBase.Create<TwoButtonPopup>();
		
		string main = Localization.Get("system_error_message");
		popup.SetTexts(
			Localization.Get("error"),
			main
			);
		
		popup.SetButtonOk(() => {
			popup.Close();
		});
		
		// Long error text is clamped to the label's area instead of growing the popup.
		popup.SetOverflow(UILabel.Overflow.ClampContent);
		popup.Show();
		}
		);
	}
}
