using UnityEngine;
using System.Collections;
using Obnedor.UniLib;

/// <summary>
/// main_statusでサーバー側のセーブデータを要求して、端末のデータをそれで上書きする
/// </summary>
public class APICallForceMainStatus : APICallMainStatus
{
	public override IEnumerator Call ()
	{
		MFRequest	req;

		req = MFRequest.AttachRequest(gameObject);
		req.ignoreAutoReactionErrorType = Obnedor.MFRequestErrorType.Http | Obnedor.MFRequestErrorType.SunServer | Obnedor.MFRequestErrorType.InvalidJSON
			| Obnedor.MFRequestErrorType.NotConnect;

		RequestErrorType = Obnedor.MFRequestErrorType.Non;
		string param = string.Empty;

		// キュー送り
		param = AddQueueParam (param);

		// 復帰用セーブデータ追加
		param = AddSaveDataParam (param);

		// サーバーのセーブデータを要求（有効化値は1）
		param += "&request_savedata=1";

		if (RequestErrorType == Obnedor.MFRequestErrorType.Non) {
			yield return StartCoroutine( req.StartRequest( "main_status" , param , MFRequest.ConnectionMode.Normal) );

			RequestErrorType = req.requestData.errorType;
		}

		if(null != req.requestData.data) {	
			yield return StartCoroutine( ParseJSON( ObnedorTools.ToSimpleDictionary( req.requestData.data) ) );
		}
	}
}
