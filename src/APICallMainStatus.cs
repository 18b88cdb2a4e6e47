/*
 * Sends a "main_status" request that carries the queued item-consumption records and the restore
 * save data as URL-escaped JSON, then applies the response. Call resets RequestErrorType and
 * appends the queue parameter and then the save-data parameter. If either serialization comes back
 * empty, the request is skipped. When response data is present, ParseJSON sets the daily flag,
 * hands the user data to dataManager, and then settles the consume queue one entry at a time.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Obnedor.UniLib;

public class APICallMainStatus : APICall
{
	public Obnedor.MFRequestErrorType RequestErrorType;

	public APICallMainStatus ()
	{
	}
	// キュー送りデータの追加
	protected string AddQueueParam(string parm_string)
	{
		
		// With no consume data, the parameter string is returned unchanged and no "queue" key is
		// sent.
		if(null == dataManager.itemConsumeData) {
			return parm_string;
		}

		List<Dictionary<string, object>> queueList = new List<Dictionary<string, object>>();
		foreach (ItemConsumeQueue info in dataManager.itemConsumeData) {		
			queueList.Add(info.ToDictionary());
		}

		// JSON化
		string json_str = Obnedor.EtcFunctions.JSON_serializeL (queueList);

		// An empty serialization sets InvalidJSON, which makes Call skip the request, and the key
		// is left out.
		if (json_str.Length <= 0) {
			RequestErrorType = Obnedor.MFRequestErrorType.InvalidJSON;
		} else {
			parm_string += "&queue=" + WWW.EscapeURL( json_str);
		}

		return parm_string;
	}
		
	// 復帰用セーブデータの追加
	protected virtual string AddSaveDataParam(string parm_string)
	{
		// JSON化
		string json_str = Obnedor.EtcFunctions.JSON_serializeD (dataManager.CreateRestoreSaveDataDictionay());

		// Same rule as the queue: an empty result sets InvalidJSON instead of adding "savedata".
		if (json_str.Length <= 0) {
			RequestErrorType = Obnedor.MFRequestErrorType.InvalidJSON;
		} else {
			parm_string += "&savedata=" + WWW.EscapeURL( json_str);
		}

		return parm_string;
	}

	public override IEnumerator Call ()
	{
		MFRequest	req;

		req = MFRequest.AttachRequest(gameObject);
		// These error types are put in ignoreAutoReactionErrorType, and Call copies the resulting
		// error type into RequestErrorType for its caller.
		req.ignoreAutoReactionErrorType = Obnedor.MFRequestErrorType.Http | Obnedor.MFRequestErrorType.SunServer | Obnedor.MFRequestErrorType.InvalidJSON
			| Obnedor.MFRequestErrorType.NotConnect;

		// This is reset before the Add helpers run because they only ever set it on failure.
		RequestErrorType = Obnedor.MFRequestErrorType.Non;
		string param = string.Empty;

		// キュー送り
		param = AddQueueParam (param);

		// 復帰用セーブデータ追加
		param = AddSaveDataParam (param);

		// The request is sent only when both serializations succeeded.
		if (RequestErrorType == Obnedor.MFRequestErrorType.Non) {
			yield return StartCoroutine( req.StartRequest( "main_status" , param , MFRequest.ConnectionMode.Normal) );

			RequestErrorType = req.requestData.errorType;
		}

		// Parsing runs whenever the response carries data, whatever RequestErrorType holds.
		if(null != req.requestData.data) {	
			yield return StartCoroutine( ParseJSON( ObnedorTools.ToSimpleDictionary( req.requestData.data) ) );
		}
	}

	protected IEnumerator ParseJSON(Dictionary<string, object> dictionary) {

		bool bQueueError = false;

		if(null == dictionary) {
			yield break;
		}

		// 放置羽付与発生フラグをセット
		int gain_daily_feather = ObnedorTools.ToInt( dictionary["gain_daily_pocket"] , 0 );
		// Any nonzero value sets the flag; gDate stays empty when "last_charge_time" is absent.
		if( gain_daily_feather != 0 ) {
			string gDate =string.Empty;

			if(dictionary.ContainsKey("last_charge_time")) {
				gDate =  dictionary["last_charge_time"].ToString();
			}

			dataManager.systemSaveData.SetGainDailyFeatherFlag( gDate );
		}

		APIUserDataResult	userdata;
		userdata = new APIUserDataResult( dictionary );
		// The user data is applied and awaited before the queue results are processed.
		yield return StartCoroutine(dataManager.SetDataFromAPIResult( userdata ));

		// "consume_queue" maps queue keys to status codes. For example, {"a":"2000","b":"500"}
		// consumes a, logs b, and then calls DeleteQueue.
		if(dictionary.ContainsKey("consume_queue")) {	
			Dictionary<string,object>	result_queue  = ObnedorTools.ToSimpleDictionary(dictionary["consume_queue"]);
			if(null!=result_queue) {
				foreach(KeyValuePair<string, object> pair in result_queue) {
					string status_code = pair.Value.ToString();
					if( status_code == "2000" ) {
						// キューが正常に実行された場合
						dataManager.ConsumeQueue( pair.Key );
					} else {
						Debug.Log( string.Format("QueueError : {0} , {1}" , status_code , pair.Key) );
						bQueueError = true;
					}
				}

				// キュー実行中にエラーが発生した場合はキュー要求をまとめて消去
				if( bQueueError) {
					// A single failure clears the rest of the queue, after the successful entries
					// were already consumed one by one.
					dataManager.DeleteQueue();
				}
			}
		}
	}
}
