/*
 * Runs a purchase-restore check as a coroutine-driven popup: callers poll isFinish, read status,
 * then destroy it. Create instantiates the prefab and then applies three flags. bSilent skips all
 * dialogs, bDispAtExist skips the confirmation when items exist, and bForce sends network and
 * restore failures to the Title scene instead of finishing. The restore path queries a restorable
 * item count, restores, and reports errors through a callback registered on PaymentManager. It
 * ends in FinishOperation, which refreshes main status before setting the finish flag.
 */
using UnityEngine;
using System.Collections;
using System;

using Obnedor.UniLib;

namespace Obnedor
{
	/// <summary>
	/// リストア確認ポップアップ
	/// </summary>
	public class RestorePopup : MonoBehaviour 
	{
		/// <summary>
		/// 強制遷移を飛ばすシーン
		/// </summary>
		private const string FORCE_TRANSITION_SCENE = "Title";
		private const string PrefabPath = "Prefabs/Popup/RestorePopup";

		private AliceSceneBase sceneBase;

		private bool bFinish;

		/// <summary>
		/// Defaults to true until setInitParam overwrites it from Create.
		/// </summary>
		private bool bForce = true;

		private bool bDispAtExist;	//データがあった場合に終了ポップアップを出すか
		private bool bSilent;	//アニメ,ポップアップを出さず裏でリストアを行う

		private PaymentManager paymentManager;

		public enum Status
		{
			Non,
			NetworkError,
			GetNumberError,
			NotNeedRestore,
			RestoreSuccess,
			RestoreError,
		};
		public Status status;

		/// <summary>
		/// RestorePopupを生成する.
		/// 
		/// 戻り値は生成されたRestorePopupのインスタンス.
		/// 
		/// </summary>
		/// <param name="_bDispAtExist">データ上書きを確認するダイアログを表示するかどうか.</param>
		/// <param name="_bForce">ネットワークエラー後に強制的にタイトルに戻すかどうか</param>
		/// <param name="_bSilent">バックグラウンドでひっそりと処理するかどうか</param>
		/// <returns>指定したゲームオブジェクトにアタッチされたRestorePopupインスタンス.</returns>
		public static RestorePopup Create(GameObject top, bool _bDispAtExist, bool _bForce, bool _bSilent)
		{
			RestorePopup p =  ObnedorTools.CreateFromResourcePrefabInParent<RestorePopup>(PrefabPath, top);
			// Runs after instantiation, so Awake has already run before the flags are set.
			p.setInitParam(_bDispAtExist, _bForce, _bSilent);
			return p;
		}

		private void setInitParam(bool _bDispAtExist, bool _bForce, bool _bSilent)
		{
			bDispAtExist = _bDispAtExist;
			bForce = _bForce;
			bSilent = _bSilent;
		}

		/// <summary>
		/// Awake(初期化)
		/// </summary>
		private void Awake()
		{
			bFinish = false;
			status = Status.Non;

			paymentManager = this.gameObject.GetComponent<PaymentManager>();

			sceneBase = FindObjectOfType<AliceSceneBase>();

		}

		/// <summary>
		/// スタート関数(終了フラグを立てる)
		/// </summary>
		private IEnumerator Start()
		{
			// Sets the finish flag on the first Start call, so isFinish returns true from then on.
			Finished();
			yield return null;
		}

		private IEnumerator _Start()
		{
			// Being offline with bForce set aborts before any store query. Silent mode just
			// finishes with NetworkError; otherwise the OK button leaves for the Title scene and
			// the finish flag is never set.
			if (MFRequest.isConnected == false && bForce == true)
			{
				status = Status.NetworkError;

				if( bSilent == true )
				{
					Finished();
					
				}else{
					TwoButtonPopup p = PopupBase.Create<TwoButtonPopup>();
					p.SetTexts(Localization.Get("info"), Localization.Get("payment_text_network_connection_error"));
					p.SetButtonLeft("ＯＫ", () =>
					                {
						sceneBase.SceneChange(FORCE_TRANSITION_SCENE, FadeManager.FadeType.Normal, null);
					});
					p.Show();
				}
				

				yield break;
			}


			Indicator.Show(90.0f);
			yield return new WaitForSeconds(0.5f);
			// "リストア可能なアイテム数取得 開始"
			paymentManager.GetRestoreItemNum();
	
			// Polls once per frame until PaymentManager leaves the counting state; the branches
			// below tell success from failure.
			while (paymentManager.state == PaymentManager.State.GettingRestoreNum)
			{
				yield return null;
			}

			if (paymentManager.state == PaymentManager.State.GetRestoreNumSuccess)
			{
				// "リストア可能なアイテム数があるかの確認"
				DeviceConsole.Log("restore num = " + paymentManager.actionMessage);

				
				
				
				// A count above zero leads to a restore. Silent or bDispAtExist restore at once;
				// otherwise only the yes button of the confirmation starts it.
				if (paymentManager.actionMessage.ToInt(0) > 0)
				{
					if (bSilent == true){
						StartRestore();

					}else if (bDispAtExist == true)
					{
						StartRestore();
					}
					else
					{
						// "確認ポップアップで OK" 
						TwoButtonPopup p = PopupBase.Create<TwoButtonPopup>();
						p.SetTexts(Localization.Get("info"), Localization.Get("payment_text_need_restore"));
						p.SetButtonLeft(Localization.Get("yes"), () =>
						                {
							StartRestore();
							p.Close();
						});
						p.Show();
					}

				}
			else
				{
					status = Status.NotNeedRestore;

					if (bSilent == true){
						Finished();
					}else if (bDispAtExist == true)
					{
						Finished();
					}
					else
					{
						// "ポップアップで終了"
						TwoButtonPopup p = PopupBase.Create<TwoButtonPopup>();
						p.SetTexts(Localization.Get("info"), Localization.Get("payment_text_not_need_restore"));
						p.SetButtonLeft("ＯＫ", () =>
						                {
							Finished();
							p.Close();
						});
                                                p.Show();
					}
				}
			}
		else
			{
				// Any state other than GetRestoreNumSuccess ends here with GetNumberError.
				status = Status.GetNumberError;
				// "数字チェックで失敗!!"
				Finished();
			}
		}

		/// <summary>
		/// リストアを開始する
		/// </summary>
		private void StartRestore()
		{
			StartCoroutine(StartRestoreBody());
		}

		private IEnumerator StartRestoreBody()
		{
			Indicator.Show(90.0f);
			// Registered before Restore so that a failure during the restore is routed into Error.
			paymentManager.Error = Error;
			paymentManager.Restore(false);

			yield return null;
			while (paymentManager.state == PaymentManager.State.Restoreing)
			{
				yield return null;
			}

			// Only the Restored state continues here. On any other state this coroutine ends
			// without finishing, leaving completion to Error.
			if (paymentManager.state == PaymentManager.State.Restored)
			{
				if (bSilent == true ){
					FinishedAndMainstatus();
					
				}else{
					// "リストア成功ポップアップ"
					TwoButtonPopup p = PopupBase.Create<TwoButtonPopup>();
					p.SetTexts(Localization.Get("info"), Localization.Get("payment_text_on_restored"));
					p.SetButtonLeft("ＯＫ", () =>
					                {	
						FinishedAndMainstatus();
						p.Close();
					});
					p.Show();
				}
			}

		}

		private void Error()
		{
			Indicator.Stop();

				// "エラーポップアップの表示"
			status = Status.RestoreError;

			string title = paymentManager.actionMessage;

			if (bSilent == true){
				GotoTop();
			}else{
				TwoButtonPopup p = PopupBase.Create<TwoButtonPopup>();
				p.SetTexts(Localization.Get("warning"), title);
				// When bForce is true the popup is left open, because GotoTop then changes scene.
				p.SetButtonLeft("ＯＫ", () =>
				                {
					if (bSilent == true){
						p.Close();
					}else{
						if (bForce == false)
						{
							p.Close();
						}
					}
					GotoTop();
				});
				p.Show();
			}

		}
		
		/// <summary>
		/// Silent mode or bForce false marks the popup finished so the caller can continue.
		/// Otherwise the scene changes to Title and the finish flag stays false.
		/// </summary>
		private void GotoTop()
		{
			Indicator.Stop();
			if (bSilent == true){
				Finished();
				return;
			}

			if (bForce == false)
			{
				Finished();
			}
			else
			{
				UnityEngine.Object.FindObjectOfType<AliceSceneBase>().SceneChange(FORCE_TRANSITION_SCENE, FadeManager.FadeType.Normal, null);
			}
		}

		private void Finished()
		{
			bFinish = true;
		}

		private void FinishedAndMainstatus()
		{
			StartCoroutine(FinishOperation());
			return;
		}
		
		private IEnumerator FinishOperation()
		{
			status = Status.RestoreSuccess;

			if (bSilent == true){
				//バックでリストアしたら、再度、Statusを叩いて、最新のデータに反映するように
				APICallMainStatus api = this.gameObject.AddComponent<APICallMainStatus>();
				yield return StartCoroutine(api.Call());

				// Each check masks one flag of the request error type. Any combination containing
				// a connection, HTTP, server or JSON error flag counts as a network error.
				if ((api.RequestErrorType & MFRequestErrorType.NotConnect) == MFRequestErrorType.NotConnect ||
				    (api.RequestErrorType & MFRequestErrorType.Http) == MFRequestErrorType.Http ||
				    (api.RequestErrorType & MFRequestErrorType.SunServer) == MFRequestErrorType.SunServer ||
				    (api.RequestErrorType & MFRequestErrorType.InvalidJSON) == MFRequestErrorType.InvalidJSON)
				{
					//ネットワークエラー時は強制MainStatusエラーと同様の挙動にしている
					status = Status.NetworkError;
				}
				
			}else{
			
				APICallForceMainStatus api = this.gameObject.AddComponent<APICallForceMainStatus>();
				yield return StartCoroutine(api.Call());
			}

			

			// Set last, after the main-status call returns, so a caller polling isFinish reads the
			// final status.
			Finished();	
		}

		/// <summary>
		/// 終了待ち関数
		/// </summary>
		/// <returns></returns>
		public bool isFinish()
		{
			return bFinish;
		}

		/// <summary>
		/// 破棄(destroy)関数
		/// </summary>
		public void DestroyObject() 
		{
			// Callers read status before calling this, since it destroys the whole popup object.
			Destroy(this.gameObject);
		}

	}

}
