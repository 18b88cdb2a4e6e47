/*
 * Holds the result of one MFRequest attempt: the fields parsed from the JSON reply, the
 * accumulated error flags, an error message and the needStopApp marker. MFRequest creates a fresh
 * instance for every attempt, so nothing carries over between retries.
 */
namespace Obnedor
{
	public class MFRequestData
	{
		/// <summary>メンテナンス判定の状態値</summary>
		public int			maintenanceMode;
		/// <summary>メンテナンス判定の状態値が1の場合に使用されるメッセージ</summary>
		public string		maintenanceMessage;
		/// <summary>Agentに渡したアプリバージョンの検査結果</summary>
		public string		appVersionResult;
		/// <summary>Agentに渡したリソースバージョンの検査結果</summary>
		public string		resourceVersionResult;
		/// <summary>レスポンスコード</summary>
		public MFResponseCode		responseCode;
		/// <summary>リクエスト対象のコード文字列</summary>
		public string		requestCode;
		/// <summary>idとして使っている部分。</summary>
		public string		memberId = string.Empty;
		/// <summary>省略可能なデータ部分</summary>
		public object		data;
		/// <summary>発生したエラー</summary>
		public MFRequestErrorType	errorType;
		/// <summary>エラー発生の説明</summary>
	    public string		errorMessage;

		/// <summary>アプリを停止するエラーだったらtrue</summary>
		public bool		needStopApp;
	}

}
