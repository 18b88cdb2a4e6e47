/*
 * Wraps each server API call in a short-lived GameObject that hosts a CommunicationUtil component.
 * The public static methods create that object, build a query string of "&name=value" pieces with
 * URL-escaped values, and start the private Communication coroutine on it. The coroutine runs the
 * request, hands the MFRequestData to the caller's callback and then destroys the host object.
 * MainStatus is the one call that reads local state: it adds the item consume queue and the save
 * data from DataManager before sending. GetConnectionErrorMessage and GetErrorMessage turn a
 * request result or an error type into localized text, and CommonErrorPopup opens the maintenance
 * popup for one response code.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using MiniJSON;
using Obnedor;
using Obnedor.UniLib;

public sealed class CommunicationUtil : MonoBehaviour
{
	/// <summary>
	/// Query keys used by the Create*Param helpers. Each helper yields a fragment such as
	/// "&amp;queue=&lt;escaped json&gt;" that is appended to the request query.
	/// </summary>
	private const string QUERY_NAME_QUEUE = "queue";
	private const string QUERY_NAME_SAVEDATA = "savedata";
	private const string QUERY_NAME_REQUEST_SAVEDATA = "request_savedata"; // 有効化値は1

	//**********************************************************
	// 共通エラーポップアップ
	//**********************************************************
	public static bool CommonErrorPopup(MFRequestData data)
	{
		// The method returns true only when it opened a popup, so a caller can use the result to
		// skip its own error handling.
		var isOpen = false;
		// A NotConnect error is excluded from the code check, so the maintenance popup opens only
		// when the error type is not NotConnect.
		var isNotConnect = (data.errorType == MFRequestErrorType.NotConnect);

		// メンテナンス
		if (!isNotConnect && data.responseCode == "5103")
		{
			OpenMaintenancePopup ();
			isOpen = true;
		}

		return isOpen;
	}

	//**********************************************************
	// パラメータ生成
	//**********************************************************
	public static List<Dictionary<string, object>> CreateParam(Dictionary<string, object> param)
	{
		// Turns each key/value pair into its own {"type": key, "value": value} dictionary, in the
		// dictionary's enumeration order. For example, {"hp": 3} becomes [{"type": "hp", "value":
		// 3}]. An empty input gives an empty list.
		var paramList = new List<Dictionary<string,object>>();
		foreach(KeyValuePair<string, object> item in param)
		{
			var tempDic = new Dictionary<string, object>();
			tempDic.Add("type", item.Key);
			tempDic.Add("value", item.Value);
			paramList.Add (tempDic);
		}
		return paramList;
	}

	//**********************************************************
	// エラーメッセージを取得
	//**********************************************************
	public static string GetConnectionErrorMessage(MFRequestData result, bool isHandoverError = false)
	{
		// Both fields fall back to "-" when the result lacks that part.
		string code = "-";
		string body = "-";
		
		try
		{
			// The inner catch keeps a null responseCode from skipping the errorMessage read, so
			// code stays "-" and body can still be filled in.
			try
			{
				code = result.responseCode.code;
			}catch(NullReferenceException) { }
			
			if(!string.IsNullOrEmpty(result.errorMessage))
			{
				body = result.errorMessage;
			}
		}
		catch (NullReferenceException) {
			body = GetErrorMessage(result != null ? result.errorType : MFRequestErrorType.NotConnect);
		}
		// Fills {0} of the chosen localized template with the code as full-width digits and {1}
		// with the body. The handover flag picks which template is used.
		return string.Format(isHandoverError ? Localization.Get ("error_text_handover") : Localization.Get ("error_text_network_connection_2"), StringUtil.HalfToFullWidthNumberChar(code), body);
	}

	//**********************************************************
	// エラーメッセージを取得
	//**********************************************************
	public static string GetErrorMessage(MFRequestErrorType type)
	{
		var errorBody = string.Empty;

		// Http, SunServer and NotConnect share one network message. Any type not listed here, such
		// as All or Non, returns an empty string.
		switch (type)
		{
		case MFRequestErrorType.Http:
		case MFRequestErrorType.SunServer:
		case MFRequestErrorType.NotConnect:
			errorBody = Localization.Get("error_text_network_connection");
			break;
		case MFRequestErrorType.Maintenance:
			errorBody = Localization.Get("error_maintenance");
			break;
		case MFRequestErrorType.AppVersion:
			errorBody = Localization.Get("error_new_version_exist");
			break;
		case MFRequestErrorType.ResourceVersion:
			errorBody = Localization.Get("error_new_data_exist");
			break;
		case MFRequestErrorType.Abort:
			errorBody = Localization.Get("error_now_maintenance");
			break;
		}

		return errorBody;

	}

	private static string CreateQueueParam()
	{
		// With no item queue the method returns an empty fragment, so the request carries no queue
		// key at all.
		DataManager manager = DataManager.GetDataManager();
		if (manager.itemConsumeData == null)
		{
			// アイテムキューが無い場合は送信キューは未送信
			// サーバーへアクセス
			return string.Empty;
		}

		List<Dictionary<string, object>> param = new List<Dictionary<string, object>>();
		// Each queued item becomes one dictionary, and the whole list is serialized as a single
		// JSON array.
		foreach(ItemConsumeQueue queue in manager.itemConsumeData)
		{
			param.Add( queue.ToDictionary() );
		}

		var queryString = EtcFunctions.JSON_serializeL(param);

		// JSON_serializeL returns "" only after all of its attempts fail. An empty list still
		// serializes to "[]", so a zero length here means a failure. The exception reaches
		// MainStatus, which destroys the host object and rethrows.
		if(queryString.Length <= 0){throw new InvalidJsonException();}

		// The JSON is escaped because characters such as '&' and '=' would otherwise split the
		// query.
		return string.Format("&{0}={1}", QUERY_NAME_QUEUE, WWW.EscapeURL(queryString));
	}

	private static string CreateSaveDataParam()
	{
		DataManager manager = DataManager.GetDataManager();

		// Save data is sent on every MainStatus call, with the same empty-result check as the
		// queue.
		var queryString = EtcFunctions.JSON_serializeD(manager.CreateRestoreSaveDataDictionay());

		if(queryString.Length <= 0){throw new InvalidJsonException();}

		return string.Format("&{0}={1}", QUERY_NAME_SAVEDATA, WWW.EscapeURL(queryString));
	}

	private static string CreateRequestSaveDataParam()
	{
		// Produces "&request_savedata=1". It is appended only when MainStatus is called with
		// isRequestSaveData set to true.
		return string.Format("&{0}={1}", QUERY_NAME_REQUEST_SAVEDATA, 1);
	}

	//**********************************************************
	// 起動＆ステータス
	//**********************************************************
	public static void MainStatus(Action<MFRequestData> callback, bool isRequestSaveData = false)
	{
		// The host object is created before the parameters are built, which is why the catch below
		// has to destroy it.
		var instance = CreateInstanceObject("_MainStatus");

		var queryString = string.Empty;

		// The fragments are concatenated in the order queue, savedata, then request_savedata.
		try
		{
			queryString = CreateQueueParam();
			queryString += CreateSaveDataParam();
			if(isRequestSaveData == true)
			{
				queryString += CreateRequestSaveDataParam();
			}
		}
		catch(Exception e)
		{
			// The host object is destroyed before rethrowing so a failed build leaves no stray
			// GameObject. The caller receives the exception and no request is sent.
			Destroy(instance.gameObject);
			throw e;
		}

		// MainStatus, MainNews and MainEnableUser pass MFRequestErrorType.All as the ignore type,
		// while the other calls pass Non. Communication copies it into
		// request.ignoreAutoReactionErrorType.
		instance.StartCoroutine(instance.Communication(instance, callback, "main_status", queryString,
		                                               MFRequest.ConnectionMode.Normal, MFRequestErrorType.All));
	}
	
	//**********************************************************
	// 引継ぎ申請
	//**********************************************************
	public static void MainInvite(string invite_code, Action<MFRequestData> callback)
	{
		var instance = CreateInstanceObject("_MainInvite");

		// The invite code is URL-escaped before it goes into the query.
		instance.StartCoroutine(instance.Communication(instance, callback, "main_invite", string.Format("&invite_code={0}", WWW.EscapeURL(invite_code)),
		                                               MFRequest.ConnectionMode.Normal, MFRequestErrorType.Non));
	}

	//**********************************************************
	// ニュース
	//**********************************************************
	public static void MainNews(Action<MFRequestData> callback)
	{
		var instance = CreateInstanceObject("_MainNews");

		instance.StartCoroutine(instance.Communication(instance, callback, "main_news", string.Empty,
		                                               MFRequest.ConnectionMode.Normal, MFRequestErrorType.All));
	}

	//**********************************************************
	// ユーザー情報確認
	//**********************************************************
	public static void MainEnableUser(Action<MFRequestData> callback)
	{
		var instance = CreateInstanceObject("_MainEnableUser");
		
		instance.StartCoroutine(instance.Communication(instance, callback, "main_enableuser", string.Empty,
		                                               MFRequest.ConnectionMode.Normal, MFRequestErrorType.All));
	}

	//**********************************************************
	// クサノネ登録
	//**********************************************************
	public static void KusanoneRegist(int count, string comment, Action<MFRequestData> callback)
	{
		var instance = CreateInstanceObject("_KusanoneRegist");
		
		var data = DataManager.GetDataManager();
		// The comment text is URL-escaped and the count is formatted as a plain integer.
		var param = String.Format("&count={0}&comment={1}", count, WWW.EscapeURL(comment));

		// When the debug flag in system save data is on, an extra debug_nolimit_today=1 parameter
		// is appended.
		if(data.systemSaveData.isDebugKusanoneLimitOff == true)
		{
			param += "&debug_nolimit_today=1";
		}
		
		instance.StartCoroutine(instance.Communication(instance, callback, "kusanone_regist", param,
		                                               MFRequest.ConnectionMode.Normal, MFRequestErrorType.Non));
	}
	
	//**********************************************************
	// 送信コード取得
	//**********************************************************
	public static void HandoverCode(Action<MFRequestData> callback)
	{
		var instance = CreateInstanceObject("_HandoverCode");

		instance.StartCoroutine(instance.Communication(instance, callback, "handover_code", string.Empty,
		                                               MFRequest.ConnectionMode.Normal, MFRequestErrorType.Non));
	}
	
	//**********************************************************
	// 引き継ぎコード入力
	//**********************************************************
	public static void HandoverRegist(string handOverCode, Action<MFRequestData> callback)
	{
		var instance = CreateInstanceObject("_HandoverRegist");

		instance.StartCoroutine(instance.Communication(instance, callback, "handover_regist", string.Format("&handover_code={0}", WWW.EscapeURL(handOverCode)),
		                                               MFRequest.ConnectionMode.Normal, MFRequestErrorType.Non));
	}

	//**********************************************************
	// ユーザー情報確認
	//**********************************************************
	public static void UserInquirycode(Action<MFRequestData> callback)
	{
		var instance = CreateInstanceObject("_UserInquirycode");
		
		instance.StartCoroutine(instance.Communication(instance, callback, "user_inquirycode", string.Empty,
		                                               MFRequest.ConnectionMode.Normal, MFRequestErrorType.Non));
	}

	//**********************************************************
	// 受け取りプレゼント履歴取得
	//**********************************************************
	public static void PresentHistory(Action<MFRequestData> callback)
	{
		var instance = CreateInstanceObject("_PresentHistory");
		
		instance.StartCoroutine(instance.Communication(instance, callback, "present_history", string.Empty,
		                                               MFRequest.ConnectionMode.Normal, MFRequestErrorType.Non));
	}

	//**********************************************************
	// 受け取れるプレゼント一覧情報取得
	//**********************************************************
	public static void PresentList(Action<MFRequestData> callback)
	{
		var instance = CreateInstanceObject("_PresentList");
		
		instance.StartCoroutine(instance.Communication(instance, callback, "present_list", string.Empty,
		                                               MFRequest.ConnectionMode.Normal, MFRequestErrorType.Non));
	}

	//**********************************************************
	// プレゼントキャンペーン時のシリアルコードを入力
	//**********************************************************
	public static void PresentRegistcode(string campaignCode, string serialCode, Action<MFRequestData> callback)
	{
		var instance = CreateInstanceObject("_PresentRegistcode");
		
		var dic = new Dictionary<string, object> ();
		dic.Add ("campaign", campaignCode);
		dic.Add ("code", serialCode);

		// Campaign and serial code are packed into one JSON object, which is sent escaped as the
		// single presentcode value.
		var param =  string.Format("&presentcode={0}", WWW.EscapeURL(Json.Serialize(dic)));

		instance.StartCoroutine(instance.Communication(instance, callback, "present_registcode", param,
		                                               MFRequest.ConnectionMode.Normal, MFRequestErrorType.Non));
	}

	//**********************************************************
	// プレゼントを1つ受け取る
	//**********************************************************
	public static void PresentSinglereceive(Action<MFRequestData> callback, Dictionary<string, object> param)
	{
		var instance = CreateInstanceObject("_PresentSinglereceive");

		// The caller's dictionary is serialized whole and sent as the presentid value.
		instance.StartCoroutine(instance.Communication(instance, callback, "present_singlereceive",
		                                               string.Format("&presentid={0}", WWW.EscapeURL(Json.Serialize(param))),
		                                               MFRequest.ConnectionMode.Normal, MFRequestErrorType.Non));
	}

	//**********************************************************
	// プレゼントを全て受け取る
	//**********************************************************
	public static void PresentAllreceive(Action<MFRequestData> callback)
	{
		var instance = CreateInstanceObject("_PresentAllreceive");

		instance.StartCoroutine(instance.Communication(instance, callback, "present_allreceive", string.Empty,
		                                               MFRequest.ConnectionMode.Normal, MFRequestErrorType.Non));
	}

	//**********************************************************
	// 配布キャンペーン一覧
	//**********************************************************
	public static void PresentCampaignlist(Action<MFRequestData> callback)
	{
		var instance = CreateInstanceObject("_PresentCampaignlist");
		
		instance.StartCoroutine(instance.Communication(instance, callback, "present_campaignlist", string.Empty,
		                                               MFRequest.ConnectionMode.Normal, MFRequestErrorType.Non));
	}

	//**********************************************************
	// ショップ一覧
	//**********************************************************
	public static void ShopList(Action<MFRequestData> callback)
	{
		var instance = CreateInstanceObject("_ShopList");

		instance.StartCoroutine(instance.Communication(instance, callback, "shop_list", string.Empty,
					                                MFRequest.ConnectionMode.Normal, MFRequestErrorType.Non));
	}

	//**********************************************************
	// ショップ購入
	//**********************************************************
	public static void ShopIspurchase(string itemId, Action<MFRequestData> callback)
	{
		var instance = CreateInstanceObject("_ShopIspurchase");

		// Shares the shop_ispurchase code with the overload below; this version adds an item_id
		// parameter.
		instance.StartCoroutine(instance.Communication(instance, callback, "shop_ispurchase", string.Format("&item_id={0}", itemId),
					                                MFRequest.ConnectionMode.Normal, MFRequestErrorType.Non));
	}

	//**********************************************************
	// プレミアムパックを1つでも購入しているかのチェック
	//**********************************************************

	public static void ShopIspurchase(Action<MFRequestData> callback)
	{
		// Sends shop_ispurchase with no parameters at all.
		var instance = CreateInstanceObject("_ShopIspurchase");

		instance.StartCoroutine(instance.Communication(instance, callback, "shop_ispurchase", string.Empty,
		                                               MFRequest.ConnectionMode.Normal, MFRequestErrorType.Non));
	}


	//**********************************************************
	// ギャラリーリスト取得
	//**********************************************************
	public static void GalleryList(Action<MFRequestData> callback)
	{
		var instance = CreateInstanceObject("_GalleryList");
		instance.StartCoroutine(instance.Communication(instance, callback, "gallery_list", string.Empty,
		                                               MFRequest.ConnectionMode.Normal, MFRequestErrorType.Non));
	}

	//**********************************************************
	// デバッグAPI
	//**********************************************************
	public static void DebugApi(Action<MFRequestData> callback, string method, List<Dictionary<string, object>> param=null)
	{
		// The method argument becomes the query key and the serialized list its value. With a null
		// list the query is empty.
		var instance = CreateInstanceObject("_Debug");
		string paramStr = string.Empty;
		if(param!=null)
		{
			paramStr = string.Format("&{0}={1}", method, WWW.EscapeURL(Json.Serialize(param)));
		}
		instance.StartCoroutine(instance.Communication(instance, callback, "application_debug", paramStr,
		                                               MFRequest.ConnectionMode.Normal, MFRequestErrorType.Non));
	}

	//**********************************************************
	// デバッグ用　デイリーフラグ削除
	//**********************************************************
	public static void DebugClearDailyFlag(Action<MFRequestData> callback)
	{
		var instance = CreateInstanceObject("_DebugClearDailyFlag");
		// Passes null rather than an empty string as the query.
		instance.StartCoroutine(instance.Communication(instance, callback, "debug_cleardaily", null,
		                                               MFRequest.ConnectionMode.Normal, MFRequestErrorType.Non));
	}

	//**********************************************************
	// GameObject生成＆コンポーネント作成
	//**********************************************************
	private static CommunicationUtil CreateInstanceObject (string objectName)
	{
		// The GameObject constructor adds a CommunicationUtil component, and the object name tells
		// the request hosts apart in the hierarchy.
		GameObject instance = new GameObject (objectName, new Type[]{typeof(CommunicationUtil)});
		return instance.GetComponent<CommunicationUtil> ();
	}

	//**********************************************************
	// 通信処理
	//**********************************************************
	private IEnumerator Communication (CommunicationUtil instance, Action<MFRequestData> callback, string request_code, string request_parm,
	                                   MFRequest.ConnectionMode mode = MFRequest.ConnectionMode.Normal,
	                                   MFRequestErrorType ignoreErrorType = MFRequestErrorType.Non)
	{
		// Every caller passes the same component as both instance and this, so the request is
		// attached to the host object that is destroyed at the end.
		var request = MFRequest.AttachRequest(gameObject);
		request.ignoreAutoReactionErrorType = ignoreErrorType;
		// The coroutine waits for the request coroutine to finish before it reads requestData.
		yield return instance.StartCoroutine (request.StartRequest (request_code, request_parm, mode));

		var data = request.requestData;

		// 外部メッソド
		if (callback != null) {
			callback(data);
		}

		// The host is destroyed only after the callback has run, so each host object lives for
		// exactly one request.
		Destroy (instance.gameObject);
	}

	//**********************************************************
	// メンテナンスポップアップ
	//**********************************************************	
	private static void OpenMaintenancePopup()
	{
		// The popup ignores both screen touches and the back key.
		MaintenancePopup popup = PopupBase.Create<MaintenancePopup>();
		popup.IsDisableDisplayTouch = true;
		popup.IsDisableBackKey = true;
		popup.Show();
	}
}
