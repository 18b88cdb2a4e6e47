/*
 * Sends a request code and its parameters to the game server as a WWW POST with framework headers,
 * then parses the JSON reply into an MFRequestData and reports the outcome through static events.
 * Callers run StartRequest as a coroutine. It makes one attempt through SendRequestInternal and
 * retries HTTP, no-connection and server errors after a short wait. It then raises OnError for
 * error flags that are not masked, and OnReactionByResponse unless the JSON was invalid. Update
 * aborts an attempt that stays in Prepared or Connecting past its timeout. The base URL, the
 * long-polling URL and the last version results are static, so every instance and the static URL
 * builders share them.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using MiniJSON;
using Obnedor;
using Obnedor.UniLib;

/// <summary>
/// リクエスト通信を行うコンポーネント
/// </summary>
public class MFRequest : MonoBehaviour
{
	/// <summary>通信タイムアウトのデフォルト時間(秒で)</summary>
	public const float 		DefaultTimeOutSeconds = 10f;

	/// <summary>レスポンス文字列：Agent側で受け取った時の検査結果がNG</summary>
	public const string 	ResponseNG 	= "ng";
	/// <summary>レスポンス文字列：Agent側で受け取った時の検査結果がOK</summary>
	public const string 	ResponseOK 	= "ok";
			
	//json to dictionary keys
	/// <summary>メンテナンス用json文字列のキー名</summary>
	private const string	MaintenanceKey			= "maintenance";
	/// <summary>ID用json文字列のキー名</summary>
	private const string	MemberIdKey				= "member_id";
	/// <summary>Agentに渡したアプリバージョンの検査結果用json文字列のキー名</summary>
	private const string	AppVersionResultKey 	= "app_version_result";
	/// <summary>Agentに渡したリソースバージョンの検査結果用json文字列のキー名</summary>
	private const string	ResourceVersionResultKey= "app_resource_result";
	/// <summary>レスポンス情報用json文字列のキー名</summary>
	private const string	ResponseKey				= "response";
	/// <summary>リクエスト情報用json文字列のキー名</summary>
	private const string	RequestKey				= "request";
	/// <summary>データ用json文字列のキー名</summary>
	private const string	DataKey					= "data";

	/// <summary>通信リトライ回数の最大値：これ相当回数まで通信を試みたら失敗とする</summary>
	private const int		MaxRetryCount			= 5;
	/// <summary>通信リトライの待ち時間(秒で)</summary>
	private const float		RetryWait				= 0.5f;
	/// <summary>通常通信のタイムアウト時間(秒で)デフォルト</summary>
	private const float		TimeOutNormal			= 60;
	/// <summary>ロングポーリング通信時のタイムアウト時間(秒で)デフォルト</summary>
	private const float		TimeOutLongPoll			= 60;

	/// <summary>アプリバージョン送信パラメータ</summary>
	private const string app_ver_parm = "&current_appversion=";
	/// <summary>リソースバージョン送信パラメータ</summary>
	private const string res_ver_parm = "&current_resource_version=";
	/// <summary>プラットフォームID送信パラメータ</summary>
	private const string platform_parm = "&platform_id=";

	
	/// <summary>レスポンスコードから反応を処理する機能が無効なエラー種別：自分で処理したい時に指定する</summary>
	public Obnedor.MFRequestErrorType ignoreAutoReactionErrorType;

	/// <summary>trueの場合、通信エラー時に自動で再送する</summary>
	public bool			isAutoRetry = true;

	/// <summary>通信ネットワーク初期化済みフラグを有効にしている情報</summary>
	private static bool				isNetworkInitialized = false;

	/// <summary>ベースURL</summary>
	/// <returns>The URL</returns>
	private static string    		_BaseURL    = string.Empty;
	/// <summary>
	/// _BaseURL更新タイマー用変数
	/// </summary>
	private static float			_BaseURLGetInterval = 0.0f;
	/// <summary>ロングポーリング用通信URL</summary>
	/// <returns>The URL</returns>
	private static string    		_LongPollingBaseURL = null;		//Longpolling
	/// <summary>ロギングしないコードリスト</summary>
	public static List<string>		debugLogSkipCode	= new List<string>();
	
	/// <summary>レスポンス情報：アプリのバージョン更新検査結果</summary>
	public static string			LastAppVersionResult			= ResponseOK;
		/// <summary>レスポンス情報：リソースバージョンの更新検査結果</summary>
	public static string			LastResourceVersionResult		= ResponseOK;
		/// <summary>レスポンス情報：メンバーID</summary>
	public static string			LastMemberId					= string.Empty;
		
	/// <summary>受信したレスポンスjsonを受け取るフック</summary>
	public delegate void OnRequestHook(Dictionary<string,object> json);
	///レスポンスjson受信時のフック
	public static event OnRequestHook	onRequestHook	=	null;

	//Handler
	public static event Action<MFRequest>                 OnError;
	/// <summary>
	/// Both events are static, so each handler sees every instance's completion.
	/// DefaultErrorReaction raises OnError at most once per StartRequest call, and
	/// OnReactionByResponse follows whenever the InvalidJSON flag is clear.
	/// </summary>
	public static event Action<MFRequest>                 OnReactionByResponse;
	//プロパティ
	//インターネット接続済みかどうか
	public static bool isConnected
	{
		// Reading BaseURL here can itself start a re-initialisation attempt, so checking
		// isConnected can have side effects.
		get { return (string.IsNullOrEmpty(BaseURL) == false); }
		private set {}//何もしない
	}

	//ベースURL
	public static string BaseURL
	{
		get	{
			DeviceConsole.Log("-AliceHD-:get BaseURL (now " + _BaseURL + " )");
			// Setup is re-run only while no base URL is stored and the shared counter has passed
			// DefaultTimeOutSeconds (10 s). Resetting the counter first means repeated reads make
			// at most one attempt per interval.
			if ((string.IsNullOrEmpty(_BaseURL)) && (_BaseURLGetInterval > DefaultTimeOutSeconds))
			{
				_BaseURLGetInterval = 0;
				DeviceConsole.Log("-AliceHD-:get BaseURL init +++++++++++++++++++");
				// The connection component's init re-runs framework setup and, if a host path is
				// obtained, assigns BaseURL through the setter below. Init then registers the
				// sites.
				MobaFrameWorkConnection setup = CommonManager.GetInstance().GetOptionManager<MobaFrameWorkConnection>();
				setup.init();
				Init();
			}
			// This may still be empty when setup fails, and an empty value is what isConnected
			// treats as not connected.
			return _BaseURL;
		}
		set {
			DeviceConsole.Log("set BaseURL " + value + " ------------------------------------");
			// Null and empty values are ignored, so a stored base URL can be replaced but never
			// cleared through this setter. The framework's host path is updated at the same time.
			if (string.IsNullOrEmpty(value) == false) {
				_BaseURL = value;
				Obnedor.MobaFramework.SetBaseHostpath(value);
			}
		}
	}

	public static string ServerPhpURL
	{
		get	{
			string ret = string.Empty;
			// This is the settings asset's production URL; MobaFrameWorkConnection appends the
			// server script path to it.
			ret = ScriptableSingletonBase<UniLibSettings>.GetInstance().ProductionURL;
			DeviceConsole.Log("-AliceHD-: get ServerPhpURL " + ret);
			return ret;
		}
		set {}
	}
	
	//ロングポーリング用通信URL
	public static string LongPollingBaseURL
	{
		get	{
			// A non-empty result is cached for good. An empty one, from not being connected, is
			// stored but recomputed on the next read because of this check.
			if (string.IsNullOrEmpty(_LongPollingBaseURL))
			{
				string ret = string.Empty;
				if (isConnected == false) 
				{
					ret = string.Empty;
				}
				else 
				{
					string[] splitText	= BaseURL.Substring("http://".Length).Split(new char[]{'/'});
					ret = "http://" + splitText[0] + ":8080";
					for (int i = 1; i < splitText.Length; ++i) 
					{
						ret += "/" + splitText[i];
					}
				}
				_LongPollingBaseURL = ret;
			}
			return _LongPollingBaseURL;
		}
	}


	


	//初期化関係メソッド
	private static void Init()
	{
		//「Awake」よりも先に「WWW」が走るのでここを通った場合の保険
		if (isNetworkInitialized == false && Obnedor.MobaFramework.SetupBaseHostpath() && isConnected) 
		{
			// Both the normal and the long-polling URLs are registered with the framework. The
			// static flag keeps this to a single registration, and reading LongPollingBaseURL here
			// also caches it.
			Obnedor.MobaFramework.AddFrameworkSite(MFRequest.BaseURL);
			Obnedor.MobaFramework.AddFrameworkSite(MFRequest.LongPollingBaseURL);
			isNetworkInitialized = true;
		}	
	}
		
	/// <summary>通信コネクション種別</summary>
	public enum ConnectionMode{
		/// <summary>通常接続</summary>
		Normal				= 0,
		/// <summary>ロングポーリング接続</summary>
		LongPolling			= 1,
	}
	
	/// <param name="go">アタッチ対象のゲームオブジェクト</param>
	/// <returns>アタッチしたリクエストコンポーネント</returns>
	public static MFRequest AttachRequest(GameObject go)
	{
		// Each call adds a new component, so one game object can hold several requests, each with
		// its own state, data and timeout.
		return go.AddComponent<MFRequest>();
	}
	
	/// <param name="request_code">request code</param>
	/// <param name="parmString">&key=value</param>
	/// <returns>作成したURI</returns>
	public static string createURI(string request_code, string parmString, MFRequest.ConnectionMode mode = MFRequest.ConnectionMode.Normal)
	{
		if (MFRequest.ConnectionMode.Normal == mode)
		{
			// The result has the form "{base}/index.php?f={code}{parm}{common}", so parmString
			// must already start with '&'. For example, code "login" with "&id=3" gives
			// ".../index.php?f=login&id=3&current_appversion=…&current_resource_version=…&platform_id=…".
			return string.Format("{0}/index.php?f={1}{2}{3}", 
			                   BaseURL, 
			                   request_code, 
			                   parmString,
			                   createCommonParm());
		}
		else // LongPolling
		{
			// The layout is the same but built on the long-polling base URL, which stays empty
			// until a base URL is known.
			return string.Format("{0}/index.php?f={1}{2}{3}", 
			                   LongPollingBaseURL, 
			                   request_code, 
			                   parmString,
			                   createCommonParm());
		}
	}
	
	/// <param name="request_code">request code</param>
	/// <param name="opensocial_id">opensocial_id</param>
	/// <param name="parmString">&key=value</param>
	/// <returns>作成したURI</returns>
	public static string createURI(string request_code, string opensocial_id, string parmString, MFRequest.ConnectionMode mode = MFRequest.ConnectionMode.Normal)
	{
		if (MFRequest.ConnectionMode.Normal == mode)
		{
			// The opensocial_viewer_id pair goes directly after f, ahead of parmString and the
			// common version and platform parameters.
			return string.Format("{0}/index.php?f={1}&opensocial_viewer_id={2}{3}{4}", 
			                   BaseURL, 
			                   request_code, 
			                   opensocial_id,
			                   parmString,
			                   createCommonParm());
		}
		else // LongPolling
		{
			return string.Format("{0}/index.php?f={1}&opensocial_viewer_id={2}{3}{4}", 
			                   LongPollingBaseURL, 
			                   request_code, 
			                   opensocial_id,
			                   parmString,
			                   createCommonParm());
		}
	}
	
	/// <summary>共通のリクエストパラメータ文字列作成</summary>
	/// <returns>リクエストパラメータ文字列</returns>
	private static string createCommonParm() {
		// The three values are appended as they are, always in this order.
		return app_ver_parm 		+ Obnedor.ApplicationInfo.AppVersion + 
			   res_ver_parm 		+ Obnedor.ApplicationInfo.ResourceVersion + 
			   platform_parm 	+ Obnedor.ApplicationInfo.PlatformID;
	}

	/// <summary>リクエスト通信を発行するWWW情報を作成して渡す</summary>
	/// <returns>WWW情報</returns>
	public static WWW	createWWW(string request_code, string parmString, MFRequest.ConnectionMode mode = MFRequest.ConnectionMode.Normal)
	{
		//共通ヘッダの作成
		string headers_str = Obnedor.MobaFramework.MakeHeaders ();

		WWW ret         = null;
		
		//newヘッダ 
		Dictionary<string, string> 	headers = new Dictionary<string, string>();
		// The framework gives its headers as a JSON object string, and each entry is copied into
		// the header dictionary. A value that is not a string becomes null through the as-cast. If
		// the string does not parse to an object, only an error is logged and the request goes out
		// without these headers.
		if (headers_str != null) {
			Dictionary<string, object> headers_obj = Json.Deserialize(headers_str) as Dictionary<string, object>;
			if (headers_obj == null) {
				Debug.LogError("-AliceHD-: header json deserialize failed");
			} else {
				foreach (KeyValuePair<string, object> pair in headers_obj) {
					headers[pair.Key] = pair.Value as string;
				}
			}
		}

		//送信データ 
		string parmstr = string.Format("f={0}{1}", request_code, parmString);
		
		// The request code and parameters form the UTF-8 body "f={code}{parm}". Because a body is
		// passed, WWW sends a POST.
		byte[] postBytes = System.Text.Encoding.UTF8.GetBytes(parmstr);		
		string URI = string.Empty;
		// parmString is cleared before the URI is built. The query string therefore carries only f
		// and the common parameters, while the request's own parameters travel only in the body.
		parmString = string.Empty;
		URI = MFRequest.createURI(request_code, parmString, mode);

		//送信用WWW情報作成
		ret = new WWW(URI, postBytes, headers);//ヘッダつきで送信
		return ret;
	}
		
	//プロパティ
	public WWW			www 					{ get; private set; }
	/// <summary>
	/// SendRequestInternal replaces this with a fresh object at the start of every attempt, so
	/// after retries it describes only the last attempt.
	/// </summary>
	public MFRequestData requestData			{ get; private set; }
	public State		state					{ get; private set; }
	/// <summary>
	/// This is zeroed on each entry to Prepared and grown in Update, so the timeout applies to each
	/// attempt separately.
	/// </summary>
	public float		connectionTime			{ get; private set; }
	public int			retryCount				{ get; private set; }
	public ConnectionMode	connectionMode		{ get; private set; }

	public enum State {
		/// <summary>
		/// Every failure ends in Error. Aborted is kept separate so SendRequestInternal can stop
		/// after its wait without recording anything more.
		/// </summary>
		Non 		= 0,
		/// <summary>リクエスト準備中</summary>
		Prepared 	= 1,
		/// <summary>リクエスト発行中</summary>
		Connecting 	= 2,
		/// <summary>レスポンス受信</summary>
		Recived 	= 3,
		/// <summary>リクエスト中断</summary>
		Aborted 	= 4,
		/// <summary>エラー：発行前のJSON構築エラーから、エラーコード通信終了後のコンテキストエラーまで</summary>
		Error		= 5,
	}
	

	// livecycle
	void Awake()
	{
		// Init is static and guarded by a flag, so every new component calls it but the sites are
		// registered only once.
		Init();
		state 			= State.Non;
	}

	void Update()
	{
		// The counter is static and every active MFRequest adds its frame time here, whatever its
		// state. It drives the re-setup throttle in the BaseURL getter.
		_BaseURLGetInterval += Time.deltaTime;
		// The clock runs in Prepared as well as Connecting. Recived, Error and Aborted stop it.
		if (state == State.Connecting || state == State.Prepared)
		{
			connectionTime += Time.deltaTime;

			float timeOut;	
			if (connectionMode == ConnectionMode.Normal)
			{
				timeOut = TimeOutNormal;
			}
			else if (connectionMode == ConnectionMode.LongPolling)
			{
				timeOut = TimeOutLongPoll;
			}
			else
			{
				//想定外の通信モードが入っていたら通常モードのタイムアウト時間にする
				timeOut = TimeOutNormal;
			}
			// Past the limit (60 s in both modes) the attempt is aborted and marked Http on top of
			// Abort. The combined flags no longer equal Http alone, so StartRequest does not retry
			// it, but DefaultErrorReaction still raises OnError for the Http flag.
			if (connectionTime > timeOut)
			{
				DeviceConsole.Log("-AliceHD-:TimeOut Request" + requestData.requestCode);
				AbortRequest();
				AddErrorType(MFRequestErrorType.Http);
			}
		}
	}

	//リクエストメソッド
	public IEnumerator StartRequest(string request_code, string request_parm, ConnectionMode mode)
	{
		DeviceConsole.Log("-AliceHD-:MFRequest StartRequest");
		// The mode is stored so Update can choose the timeout. retryCount is reset so each
		// StartRequest call gets the full retry allowance.
		connectionMode = mode;
		retryCount = 0;
		
		yield return StartCoroutine(SendRequestInternal(request_code, request_parm, mode));
		DeviceConsole.Log("-AliceHD-:MFRequest SendRequestInternal out");

		//自動再送条件
		//isAutoRetry が true で、エラーが SunServer、Http、NotConnect のいずれかの場合が対象
		if (requestData.errorType == MFRequestErrorType.SunServer 
		   || requestData.errorType == MFRequestErrorType.Http
		   || requestData.errorType == MFRequestErrorType.NotConnect)
		{
			// This is reached only when the flags equal exactly one of the three types. A
			// combination such as SunServer plus InvalidJSON, which an unparseable or non-object
			// reply produces, skips retrying.
			DeviceConsole.Log("-AliceHD-:MFRequest autoRetry");
			
			// Each pass re-reads errorType from the newest attempt. A success or any other error
			// leaves through the final else, and clearing isAutoRetry stops further passes.
			while (isAutoRetry)
			{
				if (requestData.errorType == MFRequestErrorType.SunServer) //SunServer
				{
					// isWait is always false, so a server error is retried only while canResend
					// holds (the code is empty or does not start with '5') and fewer than five
					// retries have run.
					if (requestData.responseCode.canResend && (retryCount < MaxRetryCount || requestData.responseCode.isWait)) 
					{
						yield return new WaitForSeconds(RetryWait);
						retryCount++; 
						yield return StartCoroutine(SendRequestInternal(request_code, request_parm, mode));
						DeviceConsole.Log("-AliceHD-:MFRequest SendRequestInternal out");
					}
					else
					{
						DeviceConsole.Log("-AliceHD-:MFRequest autoRetry out 1");
						break;
					}
				}
				else if(requestData.errorType == MFRequestErrorType.Http || requestData.errorType == MFRequestErrorType.NotConnect)
				{
					// retryCount is checked before it is incremented, so at most five retries, 0.5
					// s apart, follow the first attempt: six sends in all. When no base URL is
					// known, SendRequestInternal sets retryCount to the maximum, which ends this
					// loop at once.
					if (retryCount < MaxRetryCount)
					{
						yield return new WaitForSeconds(RetryWait);
						retryCount++;
						yield return StartCoroutine(SendRequestInternal(request_code, request_parm, mode));
						DeviceConsole.Log("-AliceHD-:MFRequest SendRequestInternal out");
					}
					else
					{
						DeviceConsole.Log("-AliceHD-:MFRequest autoRetry out 2");
						break;
					}
				}
				else
				{
					DeviceConsole.Log("-AliceHD-:MFRequest autoRetry out 3");
					break;
				}
			}
		}
		
		DeviceConsole.Log("-AliceHD-:MFRequest DefaultErrorReaction ...");
		//エラーデフォルト処理
		DefaultErrorReaction();

		//プロジェクト内でのデフォルト処理
		
		if ((requestData.errorType & MFRequestErrorType.InvalidJSON) != MFRequestErrorType.InvalidJSON)
		{
			// This also fires after successes, after aborts, and after response codes that are not
			// success, which set Error but add no flag. Handlers must check state and errorType.
			DeviceConsole.Log("-AliceHD-:MFRequest OnReactionByResponse ...");
			if (OnReactionByResponse != null)
			{
				OnReactionByResponse(this);
			}
		}
	}

	//レスポンス反応(エラーの場合)
	private void DefaultErrorReaction()
	{
		//フレームワークでの想定外レスポンス処理
		MFRequestErrorType type = requestData.errorType & ~ignoreAutoReactionErrorType;
		// Flags in ignoreAutoReactionErrorType are masked out first so a caller can handle those
		// cases itself. Every branch raises OnError once, so the chain only decides whether any of
		// the seven flags remains; Abort alone raises nothing.
		if((type & MFRequestErrorType.Maintenance) != 0)
		{
			if (OnError != null)
			{
				OnError(this);
			}
		}
		else if((type & MFRequestErrorType.AppVersion) != 0)
		{
			if (OnError != null)
			{
				OnError(this);
			}
		}
		else if((type & MFRequestErrorType.ResourceVersion) != 0)
		{
			if (OnError != null)
			{
				OnError(this);
			}
		} 
		else if((type & MFRequestErrorType.Http) != 0)
		{
			if (OnError != null)
			{
				OnError(this);
			}
		}
		else if((type & MFRequestErrorType.SunServer) != 0)
		{
			if (OnError != null)
			{
				OnError(this);
			}
		}
		else if((type & MFRequestErrorType.NotConnect) != 0)
		{
			if (OnError != null)
			{
				OnError(this);
			}
		}
		else if((type & MFRequestErrorType.InvalidJSON) != 0)
		{
			if (OnError != null)
			{
				OnError(this);
			}
		}
	}

	private IEnumerator SendRequestInternal(string request_code, string request_parm, MFRequest.ConnectionMode mode)
	{
		//リクエスト情報をここでクリアする
		requestData   = new MFRequestData();
		// Entering Prepared restarts connectionTime. Because requestData was just replaced, flags
		// and messages from an earlier attempt do not carry over.
		ChangeState(State.Prepared);
		
		DeviceConsole.Log("-AliceHD-:SendRequestInternal");
		// An unreachable network counts as NotConnect, which StartRequest retries up to its limit.
		if (Application.internetReachability == NetworkReachability.NotReachable) {
			AddErrorType(MFRequestErrorType.NotConnect);
			ChangeState(State.Error);
			DeviceConsole.Log("-AliceHD-:Network Not Connected");
			yield break;
		}
		
		if (isConnected == false) 
		{
			AddErrorType(MFRequestErrorType.NotConnect);
			ChangeState(State.Error);
			DeviceConsole.Log("-AliceHD-:Network can not Connect");
			// Setting retryCount to the maximum makes StartRequest's retry loop end immediately
			// for a missing base URL, unlike the reachability failure above.
			retryCount = MaxRetryCount;
			yield break;
		}
		
		//送信用WWW情報作成
		DeviceConsole.Log("-AliceHD-:SendRequestInternal createWWW");
		// The previous attempt's WWW is disposed before a new one replaces it.
		if (www != null) {
			www.Dispose();
		}
		www = createWWW(request_code, request_parm, mode);
		// Request codes listed in debugLogSkipCode are left out of both the request and response
		// logs.
		if (!debugLogSkipCode.Contains (request_code)) 
		{
			Debug.Log ("-AliceHD-:Request : " + www.url);
		}

		ChangeState(State.Connecting);
		yield return www;
		DeviceConsole.Log("-AliceHD-:SendRequestInternal createWWW out");
		
		//通信を中断した場合
		if (state == State.Aborted) {
			// AbortRequest has already set the state and flags, so nothing more is recorded.
			yield break;
		}
		
		// A transport error becomes an Http error, which StartRequest retries.
		if (!string.IsNullOrEmpty(www.error))
		{
			AddErrorType(MFRequestErrorType.Http);
			requestData.errorMessage = www.error;
			ChangeState(State.Error);
			DeviceConsole.Log("-AliceHD-:url : " + www.url + "error : " + www.error);
			yield break;
		}
		// An empty body is treated as an Http error as well and is retried the same way.
		if (string.IsNullOrEmpty(www.text))
		{
			AddErrorType(MFRequestErrorType.Http);
			requestData.errorMessage = "empty response";
			ChangeState(State.Error);
			DeviceConsole.Log("-AliceHD-:url : " + www.url + "error:empty response");
			yield break;
		}
		if (!debugLogSkipCode.Contains (request_code)) 
		{
			DeviceConsole.Log("-AliceHD-:Response[" + request_code + "]: " + www.text);
		}
		
		DeviceConsole.Log("-AliceHD-:validate JSON");
		//JSON Load & validate & call Hook
		if (ExtractJSON(www.text)) {
			//Maintenance
			if (requestData.maintenanceMode != 0)
			{
				// A non-zero maintenance mode, from the maintenance object or from response code
				// 5103, fails the attempt with the Maintenance flag. This happens before the
				// static last-result fields are updated.
				AddErrorType(MFRequestErrorType.Maintenance);
				requestData.errorMessage = requestData.maintenanceMessage;
				ChangeState(State.Error);

				DeviceConsole.Log("-AliceHD-:requestData.maintenanceMode");
				yield break;
			}

			// These statics keep the latest reply's values across requests. A missing key stores
			// null for the version results and an empty string for the member id.
			LastAppVersionResult 	 = requestData.appVersionResult;
			LastResourceVersionResult = requestData.resourceVersionResult;
			LastMemberId		 = requestData.memberId;

			//respons Error
			if (!requestData.responseCode.isSuccess) {
				// A response code not starting with '2' fails the attempt without adding a flag,
				// so it is neither retried nor sent to OnError. The message becomes "code:data"
				// when data is a string (code "4001" and data "x" give "4001:x"). Otherwise the
				// server's message is kept, or the bare code is used if there is none.
				if (requestData.data is string) {
					requestData.errorMessage = string.Format("{0}:{1}", (string)requestData.responseCode, requestData.data as string);
				} else if (string.IsNullOrEmpty(requestData.errorMessage)) {
					requestData.errorMessage = (string)requestData.responseCode;
				}
				ChangeState(State.Error);
				
				DeviceConsole.Log("-AliceHD-:!requestData.responseCode.isSuccess");
				yield break;
			}

			//Success
			if (requestData.errorType == MFRequestErrorType.Non) {
				//ここに通した場合はレスポンスとして成功している。
				ChangeState(State.Recived);
				DeviceConsole.Log("-AliceHD-:requestData.errorType == MFRequestErrorType.Non");
			}
			
		} else {
			// A false result from ExtractJSON has already added InvalidJSON, so the flags end as
			// SunServer plus InvalidJSON. That combination is not retried, and
			// OnReactionByResponse is skipped.
			AddErrorType(MFRequestErrorType.SunServer);
			ChangeState(State.Error);
			DeviceConsole.Log("-AliceHD-:Invalid JSON");
		}
	}


	//リクエストを中断
	public bool	AbortRequest()
	{
		// A finished WWW is left alone and false is returned. Otherwise the request is marked
		// Aborted, its WWW disposed and cleared, and the Abort flag added.
		if (www != null && www.isDone) 
		{
			//リクエスト終了済み: 何もしない
			return false;
		}
		ChangeState(State.Aborted);
		
		if (www != null) {
			//WWW中断 & 解放
			www.Dispose();
			www = null;
		}
		
		//以降、反応処理をしなくする
		AddErrorType(MFRequestErrorType.Abort);
		return true;
	}
	
	private bool ExtractJSON(string json_text)
	{
		bool isSuccess = true;
		Dictionary<string, object> json;

		try {
			// A parse exception records its message and the InvalidJSON flag only, without
			// SunServer.
			json = Json.Deserialize(json_text) as Dictionary<string, object>;
		} catch (Exception ex) {
			requestData.errorMessage = "Invlid JSON : Parse Failed " + ex.Message + " ;;";
			AddErrorType(MFRequestErrorType.InvalidJSON);
			return false;
		}

		// A reply that does not deserialize to an object gets both the SunServer and InvalidJSON
		// flags.
		if (json == null) {
			DeviceConsole.Log("-AliceHD-:json == null");
			AddErrorType(MFRequestErrorType.SunServer);
			AddErrorType(MFRequestErrorType.InvalidJSON);
			return false;
		}
		
		// These keys are optional. A value that is not a string becomes null through the as-cast.
		if (json.ContainsKey(MemberIdKey)) {
			requestData.memberId = json[MemberIdKey] as string;
		}

		if (json.ContainsKey(AppVersionResultKey)) {
			requestData.appVersionResult = json[AppVersionResultKey] as string;
		}
		if (json.ContainsKey(ResourceVersionResultKey)) {
			requestData.resourceVersionResult = json[ResourceVersionResultKey] as string;
		}
		
		// The request and response keys are required. A missing one marks the reply invalid,
		// unless a maintenance case below sets the result back to true.
		if (json.ContainsKey(RequestKey)) {
			requestData.requestCode = json[RequestKey] as string;
		} else {
			isSuccess = false;
		}
		if (json.ContainsKey(ResponseKey)) {
			requestData.responseCode = new MFResponseCode(json[ResponseKey] as string);
		} else {
			isSuccess = false;
		}
		if (json.ContainsKey(DataKey)) {
			requestData.data = json[DataKey];
		}

		// A top-level message replaces errorMessage. SendRequestInternal keeps it for failed
		// response codes whose data is not a string.
		if (json.ContainsKey("message"))
		{
			requestData.errorMessage = json["message"] as string;
			DeviceConsole.Log("-AliceHD-:get message " + requestData.errorMessage);		
		}
		else
		{
			DeviceConsole.Log("-AliceHD-:not get message");
		}

		// These comparisons use MFResponseCode's null-safe string operator, so a missing response
		// code matches none of them. Here the listed codes only set needStopApp.
		if (requestData.responseCode == "5000" ||
			requestData.responseCode == "5001" ||
			requestData.responseCode == "5102" ||
			requestData.responseCode == "5103" ||
			requestData.responseCode == "5104" ||
			requestData.responseCode == "4110" ||
			requestData.responseCode == "4111" ||
			requestData.responseCode == "4114" ||
			requestData.responseCode == "4116") 
		{
			requestData.needStopApp = true;
		}

		// Code 5103 forces maintenance mode 1 with an empty message and counts the reply as valid
		// even without the required keys. A maintenance object read afterwards can overwrite both.
		if (requestData.responseCode == "5103")
		{
			requestData.maintenanceMode = 1;
			requestData.maintenanceMessage = string.Empty;
			isSuccess = true;
		}

		if (json.ContainsKey(MaintenanceKey)) {
			// The presence of this key alone makes the reply valid. Mode and message are read only
			// when their keys exist.
			Dictionary<string, object> map = json[MaintenanceKey] as Dictionary<string, object>;
			if (map.ContainsKey("mode")) {
				requestData.maintenanceMode = ObnedorTools.ToInt(map["mode"], 0);
			}
			if (map.ContainsKey("message")) {
				requestData.maintenanceMessage = map["message"].ToString();
			}

			isSuccess = true;
		}

		// The hook gets every reply that parsed to an object, before the validity check, so it
		// also sees replies that are then flagged invalid.
		if (onRequestHook != null)
		{
			onRequestHook(json);
		}

		if (!isSuccess) {
			requestData.errorMessage = "Invlid JSON";
			AddErrorType(MFRequestErrorType.InvalidJSON);
		}
		return isSuccess;
	}

	/// <summary>
	/// A transition to the current state returns early, so connectionTime is reset only when
	/// Prepared is entered from another state.
	/// </summary>
	private void ChangeState(State next_state)
	{
		if (next_state == state) return;
		state = next_state;
		if (state == State.Prepared) {
			connectionTime = 0;
		}
	}
	
	/// <summary>エラーを追記する</summary>
	private void AddErrorType(MFRequestErrorType type)
	{
		// Flags only accumulate. They are cleared only when SendRequestInternal replaces
		// requestData.
		requestData.errorType |= type;
	}
}
