/*
 * A Unity component that drives store billing through MobaFramework: it starts native requests and
 * receives each result as a public one-string callback method. The callbacks record progress in
 * `state`, build user-facing text in actionMessage, and notify the UI through the Error,
 * ErrorForce or ShowMessage delegates. CheckProduct is a coroutine that first starts a restore and
 * waits while the state is Restoreing. It then requests the product list and waits while the state
 * is Initializing, and finally fetches "shop_list" from the server and keeps the entries that have
 * store product info. Its wait loops end only when some callback moves `state` to another value.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Obnedor.UniLib;

namespace Obnedor
{
	/// <summary>
	/// Several callbacks come in pairs, where the lowercase Android-facing method forwards to the
	/// capitalized handler, so the two share the same state and message handling.
	/// </summary>
	public class PaymentManager : UnityEngine.MonoBehaviour, IAndroidConsumeCallback, IAndroidPaymentProductCallback, IAndroidProductRequestCallback, IAndroidRestoreCallback, IAndroidRestoreNumCallback, IAndroidStartBillingCallback
	{
		#region Variables

		/// <summary>
		/// CheckProduct polls on Restoreing and Initializing, and callbacks move the value on.
		/// NotInitialized is 0, which is also what _state holds before anything assigns it.
		/// </summary>
		public enum State 
		{
			NotInitialized = 0,
			Restoreing,
			Restored,
			RestoreFailed,
			Initializing,
			Initialized,
			FailedInitialize,
			FailedInitializeInvalid,	//プロダクトリストにError
			FailedInitializeNotGetList,	//アイテムリストが取得できない場合
			PaymentStart,				//購入実行
			CannotMakePayment,			//支払いシステムを利用できないデバイスであることを通知
			PaymentTransactionPurchasedRequestFailed,	//購入プロセスの失敗を通知します
			PaymentTransactionCancel,	//購入処理がキャンセルされたことを通知
			PaymentTransactionPurchasedPostRequest,		//購入プロセスが無事に完了したことを通知します
			PaymentTransactionStateFailed,				//購入プロセスに異常があったことを通知します
			BillingItemAlreadyOwnerd,	//支払い済みであることを示します
			GettingRestoreNum,
			GetRestoreNumError,
			GetRestoreNumSuccess,
			RestoreTransactionFailed
		}

		/// <summary>ストア情報を保持するリスト</summary>
		public List<StoreData>		itemList		{get;private set; }

		/// <summary>商品情報を取得したかを示すフラグ</summary>
		public bool					isCheckProductList	{get;private set;}

		/// <summary>ストア情報の取得が終了したかを示すフラグ</summary>
		public bool					isCreateItemList	{get;private set;}
	
		/// <summary>支払のステータス</summary>
		private State				_state;
		/// <summary>
		/// The setter is private and writes only when the value differs, which has no further
		/// effect, so every callback simply overwrites the current state.
		/// </summary>
		public State				state
		{
			get { return _state; }
			private set
			{
				if (value != _state)
				{
					_state = value;
				}
			}
		}

		/// <summary>支払のメッセージ</summary>
		public	string	actionMessage		{get; private set; }

		/// <summary>エラー通知用コールバック</summary>
		public System.Action Error;
									
		/// <summary>エラー通知用コールバック(遷移後の表示用)</summary>
		public System.Action ErrorForce;

		/// <summary>メッセージ通知用コールバック</summary>
		public  System.Action ShowMessage;

		/// <summary>プロダクトリスト</summary>
		List<string>	productIDList	= new List<string>();
		#endregion

		#region Implementation

		/// <summary>
		/// itemList must exist before CheckProduct or setDummyData add to it; both flags start
		/// false until the product check and the list build finish.
		/// </summary>
		void Awake()
		{
			itemList 			= new  List<StoreData>();
			isCheckProductList 	= false;
			isCreateItemList	= false;
		}

		/// <summary>接続チェック部分</summary>
		public IEnumerator CheckProduct()
		{
			DeviceConsole.Log("-OZ-:PaymentManager CheckProduct");
		
			// The same keyword is passed to GetProductList on every platform.
			string moba_keyword  = "googleplay"; // iOS, Android共通
			
			// Yields one frame before doing any work.
			yield return null;

			//エラー内容の初期化
			actionMessage = string.Empty;
		

			//リストアを呼ぶ場合 OpenRraganしたら取得。 android 26以上か
			Restore();
			DeviceConsole.Log("-OZ-:MobaFramework.RestorePayments Waiting...");
			yield return null;
			// Restore() set Restoreing. This loop ends once a restore callback sets Restored or
			// RestoreFailed, and product checking continues after either outcome.
			while (state == State.Restoreing) {
				yield return null;
			}
			DeviceConsole.Log("-OZ-:MobaFramework.RestorePayments Waiting out");

			// プロダクト情報取得処理
			if (!isCheckProductList && state != State.Initializing) {
				//エラー内容の初期化
				actionMessage = string.Empty;
			
				//初期化開始
				state = State.Initializing;

				//プロダクトリストの取得を開始
				DeviceConsole.Log("-OZ-:MobaFramework.GetProductList useItem");

				//リクエストが取得できない場合は初期化失敗として終了
				if (MobaFramework.GetProductList(moba_keyword, gameObject)) {
					// GetProductList returned true, so completion arrives asynchronously:
					// OnProductRequestFinished sets Initialized, while OnProductRequestFailed and
					// OnProductRequestResponceNull set FailedInitialize.
					DeviceConsole.Log("-OZ-:MobaFramework.GetProductList Waiting...");
					//プロダクトリストのチェック終了まで待つ
					while (state == State.Initializing) {
						yield return null;
					}
				}else{
					DeviceConsole.Log("-OZ-:MobaFramework.GetProductList failed");
					// A synchronous refusal skips the wait and fails initialization at once.
					state = State.FailedInitialize;
				}
			}
			// When isCheckProductList was already true, the product step was skipped and `state`
			// still holds the restore outcome (Restored or RestoreFailed), so the next check
			// returns early without fetching shop_list.
			DeviceConsole.Log("-OZ-:MobaFramework.GetProductList finished");
			//リストの取得が成功か・失敗か調べる
			if (state != State.Initialized) {
				DeviceConsole.Log("-OZ-:MobaFramework.GetProductList state != State.Initialized");
				// isCreateItemList marks that the build has finished, not that it succeeded;
				// callers tell the outcome apart by `state`.
				isCreateItemList	= true;
				yield break;
			}
			DeviceConsole.Log("-OZ-:MobaFramework.GetProductList state is State.Initialized");
			//アイテムリスト作成
			DeviceConsole.Log("-OZ-:shop_list get");
			MFRequest	req;
			req = MFRequest.AttachRequest( this.gameObject );
			// Fetches the server's shop list with no parameters and waits for it to finish.
			yield return StartCoroutine (req.StartRequest ("shop_list", string.Empty, MFRequest.ConnectionMode.Normal));
			DeviceConsole.Log("-OZ-:shop_list got");

			if (req.requestData.errorType == Obnedor.MFRequestErrorType.Non) {
				DeviceConsole.Log("-OZ-:shop_list change to Dictionary");
				// Each value is expected to be a dictionary describing one item, and the `as` cast
				// yields null for any other value.
				Dictionary<string, object>	list = ObnedorTools.ToSimpleDictionary(req.requestData.data);
				DeviceConsole.Log("-OZ-:shop_list changed complete");
				foreach(object dic in list.Values) {
					DeviceConsole.Log("-OZ-:shop_list changed to list");
					StoreData	store_data 	= new StoreData( dic as Dictionary<string,object> );
					//プロダクトリストに含まれているかチェック
					DeviceConsole.Log("-OZ-:GetProductInfo " + addMessage (store_data.productID));
					// GetProductInfo returns null until isCheckProductList is set. Entries without
					// store info are skipped and logged rather than failing the build.
					FWProductInfo fwpi = GetProductInfo( store_data.productID );
					if (fwpi != null) {
						DeviceConsole.Log("-OZ-:GetProductInfo " + addMessage (store_data.productID) + " get !!");
						store_data.OverridePrice( fwpi );
						//含まれていない場合エラーとして招待管理
						if (!store_data.productValid) {
							// One found product with productValid false aborts the whole build
							// with FailedInitializeInvalid, and items added before it stay in
							// itemList.
							DeviceConsole.Log("-OZ-:GetProductInfo !d.productValid");
							state = State.FailedInitializeInvalid;
							isCreateItemList	= true;
							yield break;
						}
			
						//リストに追加
						itemList.Add(store_data);
					} else {
						DeviceConsole.Log("-OZ-:GetProductInfo is null");
					}
				}
				DeviceConsole.Log("-OZ-:shop_list converted ");
				// On success `state` stays Initialized and the list is marked built.
				isCreateItemList	= true;
			}else {
				// A server error ends the build with FailedInitializeNotGetList and an unchanged
				// itemList.
				DeviceConsole.Log("-OZ-:shop_list initialize failed. not get list");
				//初期化失敗
				state = State.FailedInitializeNotGetList;
				isCreateItemList	= true;

				yield break;
			}
		}

		//データをDictionaryで作成する
		void setDummyData()
		{

			//ダミーのデータを作る
			string fkey = "feather001";
			// These short keys are all replaced by the prefixed IDs below before any use.
			string pkey = "platinum001";
			string pkey2 = "platinum002";
			string ckey = "curtaincall";

			//Droidでは com.obtazo.alicehd.から始まる文字列を使用する
			fkey = "google.jp.co.obtazo.alicehd.feather001";
			pkey = "google.jp.co.obtazo.alicehd.platinum001";
			pkey2 = "google.jp.co.obtazo.alicehd.platinum002";
			ckey = "google.jp.co.obtazo.alicehd.curtaincall";
			// The list is replaced with the four prefixed IDs, in the same order the items are
			// built.
			productIDList = new List<string>();
			productIDList.Add(fkey);
			productIDList.Add(pkey);
			productIDList.Add(pkey2);
			productIDList.Add(ckey);

			//各アイテムに値をセットしていく

			Dictionary<string , object > dummy_dictionary = new Dictionary<string, object>();
			// Each item is a string-valued dictionary handed to StoreData; the price is display
			// text such as "¥120", not a number.
			dummy_dictionary[ "item_id" ]		= "100";
			dummy_dictionary[ "product_id" ]	= fkey;
			dummy_dictionary[ "title" ]			= "緋色の羽根４枚";
			dummy_dictionary[ "description" ]	= "ストーリーを進めるのに\n必要な[ff73d7]［緋色の羽根］４\n枚セット[ffffff]。少しだけ、先\nが気になる方に。（ストック用）";
			dummy_dictionary[ "price" ]			= "¥120";
			dummy_dictionary[ "display" ]		= "1";
			// Only this first item sets link_item_id.
			dummy_dictionary[ "link_item_id" ]	= string.Empty;
			dummy_dictionary[ "feathernum" ]	= "4";
			dummy_dictionary[ "freepath" ]		= "0";
			dummy_dictionary[ "curtaincall" ]	= "0";
			StoreData	store_data;
			store_data = new StoreData( dummy_dictionary );
			itemList.Add (store_data);

			dummy_dictionary = new Dictionary<string, object>();
			dummy_dictionary[ "item_id" ]		= "110";
			dummy_dictionary[ "product_id" ]	= pkey;
			dummy_dictionary[ "title" ]			= "プラチナパック";
			dummy_dictionary[ "description" ]	= "使ってもなくならない\n[ff73d7]［不死鳥の羽根］[ffffff]と[ff73d7]［カ\nーテンコール招待状］[ffffff]が\n一緒になったお得なパッ\nク。\nこれさえあれば、何も要\nらない。";
			dummy_dictionary[ "price" ]			= "¥1,600";
			dummy_dictionary[ "display" ]		= "0";
			dummy_dictionary[ "feathernum" ]	= "0";
			dummy_dictionary[ "freepath" ]		= "1";
			dummy_dictionary[ "curtaincall" ]	= "0";
			store_data 	= new StoreData( dummy_dictionary );
			itemList.Add (store_data);

			dummy_dictionary = new Dictionary<string, object>();
			dummy_dictionary[ "item_id" ]		= "111";
			dummy_dictionary[ "product_id" ]	= pkey2;
			dummy_dictionary[ "title" ]			= "プラチナパック(旧アリス割引)";
			dummy_dictionary[ "description" ]	= "使ってもなくならない\n[ff73d7]［不死鳥の羽根］[ffffff]と[ff73d7]［カ\nーテンコール招待状］[ffffff]が\n一緒になったお得なパッ\nク。\nこれさえあれば、何も要\nらない。";
			dummy_dictionary[ "price" ]			= "¥1,200";
			dummy_dictionary[ "display" ]		= "1";
			dummy_dictionary[ "feathernum" ]	= "0";
			dummy_dictionary[ "freepath" ]		= "1";
			dummy_dictionary[ "curtaincall" ]	= "0";
			store_data 	= new StoreData( dummy_dictionary );
			itemList.Add (store_data);

			dummy_dictionary = new Dictionary<string, object>();
			dummy_dictionary[ "item_id" ]		= "112";
			dummy_dictionary[ "product_id" ]	= ckey;
			dummy_dictionary[ "title" ]			= "カーテンコール招待状";
			dummy_dictionary[ "description" ]	= "追加コンテンツ＜カーテ\nンコール＞に入れるよう\nになる招待状。\n内容、もりだくさんです！";
			dummy_dictionary[ "price" ]			= "¥840";
			dummy_dictionary[ "display" ]		= "1";
			dummy_dictionary[ "feathernum" ]	= "0";
			dummy_dictionary[ "freepath" ]		= "0";
			dummy_dictionary[ "curtaincall" ]	= "1";
			store_data 	= new StoreData( dummy_dictionary );
			itemList.Add (store_data);

			//終了状態に設定
			isCheckProductList	= true;
			isCreateItemList	= true;
			// Leaves the same end state as a completed product check plus list build, so
			// GetProductInfo's guard and CheckProduct's Initialized check both pass.
			state = State.Initialized;
		}

		/// <summary>
		/// 成功時に取得した情報を情報を取得する
		/// </summary>
		/// <returns>FWProductInfo</returns>
		/// <param name="product_id">Product identifier.</param>
		public FWProductInfo GetProductInfo( string product_id )
		{
			// Returns null before the product check has finished or for a null or empty ID;
			// otherwise it returns whatever MobaFramework reports for that ID.
			DeviceConsole.Log("-OZ-:GetProductInfo " + nullCheckString (product_id));
			//checkが終わってない場合はオブジェクト無しを返す
			if (!isCheckProductList) {
				DeviceConsole.Log("-OZ-:!isCheckProductList");
				return null;
			}

			//プロダクトIDが存在しない場合nullを返す
			if (string.IsNullOrEmpty(product_id)) {
				DeviceConsole.Log("-OZ-:string.IsNullOrEmpty(product_id)");
				return null;
			}

			//プロダクトIDに対応する商品の内容をMFFuWFormRequestで返してくれる
			FWProductInfo  getInfo = MobaFramework.GetProductInfo(product_id);


			// The fields are logged through nullCheckString so that missing values show as "null".
			if (getInfo != null) {
				DeviceConsole.Log("-OZ-:productId:" + nullCheckString (getInfo.productId));
				DeviceConsole.Log("-OZ-:price:" + nullCheckString (getInfo.price));
				DeviceConsole.Log("-OZ-:priceLocale:" + nullCheckString (getInfo.priceLocale));
				DeviceConsole.Log("-OZ-:title:" + nullCheckString (getInfo.title));
				DeviceConsole.Log("-OZ-:description:" + nullCheckString (getInfo.description));
			}else{
				DeviceConsole.Log("-OZ-:GetProductInfo is null");
			}


			return getInfo;
		}

		/// <summary>
		/// Sets Initialized without setting isCheckProductList. CheckProduct therefore goes on to
		/// shop_list, but GetProductInfo returns null for every entry and itemList stays empty.
		/// </summary>
		private void EditorCallGetProdictList()
		{
			//エディタでテストする為に終了状態に設定
			state = State.Initialized;
		}

		//プロダクトリクエスト結果の受け取り


		/// <summary>
		/// プロダクトリクエスト成功
		/// </summary>
		/// <param name="message">プロダクトIDのリスト</param>
		public void OnProductRequestSuccess( string message )
		{
			// The message is read as a JSON array of strings, for example ["a","b"] becomes
			// productIDList {a, b}. `state` is not changed, so CheckProduct keeps waiting until
			// Finished or a failure callback.
			DeviceConsole.Log("-OZ-:OnProductRequestSuccess : " + nullCheckString(message));
			//エラー情報にメッセージを入れて終了状態に設定
			if (!string.IsNullOrEmpty(message)) {
				actionMessage += addMessage (message);
				List<object> json_text = MiniJSON.Json.Deserialize (message) as List<object>;
				//JSONからリストにして保持
				productIDList = new List<string>(json_text.Cast<string>());
			}
		}


		/// <summary>
		/// プロダクトリクエスト失敗
		/// </summary>
		/// <param name="message">失敗理由</param>
		public void OnProductRequestFailed( string message )
		{
			// FailedInitialize ends CheckProduct's Initializing wait.
			actionMessage += addMessage (message);
			DeviceConsole.Log("-OZ-:OnProductRequestFailed : " + nullCheckString(message));
			state = State.FailedInitialize;
		}


		/// <summary>
		/// プロダクトリクエストでIDが無効・不明なプロダクトID
		/// </summary>
		/// <param name="message">失敗理由</param>
		public void OnProductRequestInvalid( string message )
		{
			// Only records the message; `state` and the wait are unaffected.
			actionMessage += addMessage (message);
			DeviceConsole.Log("-OZ-:OnProductRequestInvalid : " + nullCheckString(message));
		}


		/// <summary>
		/// プロダクトリクエストでレスポンスがない(反応がない)
		/// </summary>
		/// <param name="message">失敗理由</param>
		public void OnProductRequestResponceNull( string message )
		{
			// No response also ends the wait, with FailedInitialize.
			actionMessage += addMessage (message);
			DeviceConsole.Log("OnProductRequestResponceNull : " + nullCheckString(message));
			state = State.FailedInitialize;
		}


		/// <summary>
		/// プロダクトリクエストでIDが設定されていない
		/// </summary>
		/// <param name="message">失敗理由</param>
		public void OnProductRequestNotId( string message )
		{
			// Only records the message, like the Invalid handler.
			actionMessage += addMessage (message);
			DeviceConsole.Log("-OZ-:OnProductRequestNotId : " + nullCheckString(message));
		}


		/// <summary>
		/// プロダクトリクエスト終了
		/// </summary>
		/// <param name="message">null</param>
		public void OnProductRequestFinished( string message )
		{
			// This is the only shown callback that sets isCheckProductList, and GetProductInfo
			// depends on it.
			actionMessage += addMessage (message);
			DeviceConsole.Log("-OZ-:OnProductRequestFinished : " + nullCheckString(message));
			state = State.Initialized;
			isCheckProductList = true;
		}


		/// <summary>
		/// AndroidのIAndroidProductRequestCallbackから来る方。InvalidProductIdException
		/// </summary>
		/// <param name="message">Message.</param>
		public void onProductRequestNotId(string message)
		{
			// Forwards to the success handler, not to OnProductRequestNotId, so the message is
			// parsed as a product list.
			OnProductRequestSuccess(message);
		}


		/// <summary>
		/// AndroidのIAndroidProductRequestCallbackから来る方。Invalid
		/// </summary>
		/// <param name="message">Message.</param>
		public void onProductRequestInvalid(string message)
		{
			OnProductRequestInvalid(message);
		}


		/// <summary>
		/// AndroidのIAndroidProductRequestCallbackから来る方。ProductInfo
		/// </summary>
		/// <param name="message">Message.</param>
		public void onProductRequestInfo(string message)
		{
			// One Android callback both stores the ID list and completes the check, so the message
			// is appended to actionMessage twice.
			OnProductRequestSuccess(message);
			OnProductRequestFinished(message);
		}


		/// <summary>
		/// AndroidのIAndroidProductRequestCallbackから来る方。Exception
		/// </summary>
		/// <param name="message">Message.</param>
		public void onProductRequestException(string message)
		{
			// Replaces actionMessage with mapped text and raises ErrorForce; `state` is left
			// unchanged.
			DeviceConsole.Log("-OZ-:onProductRequestException : " + nullCheckString(message));
			actionMessage = GetErrormessageByExceptionmessage ( message );
			//エラー画面は遷移後に表示する為別で用意
			if (ErrorForce != null)
				ErrorForce();
		}
		#endregion

		#region Payment

		/// <summary>
		/// 支払い開始部分
		/// </summary>
		/// <returns>The product.</returns>
		/// <param name="pid">P.</param>
		public IEnumerator PaymentProduct(string pid)
		{
			// Only starting the purchase is synchronous. The outcome arrives later through the
			// payment callbacks, and the coroutine does not wait for them.
			DeviceConsole.Log("-OZ-:PaymentProduct");
			//支払い状態に設定
			state = State.PaymentStart;
			//エラーメッセージをクリア
			actionMessage = string.Empty;

			// GetProductInfo returns null before the product check finishes or for an empty pid,
			// and that value is passed on as it is.
			if (!MobaFramework.PaymentProduct(GetProductInfo(pid), gameObject)) {
				DeviceConsole.Log("-OZ-:MobaFramework.PaymentProduct error");
				// The localized text is appended to the just-cleared message before Error is
				// raised.
				actionMessage += Localization.Get("payment_text_product");
				//エラー処理をコール
				if (Error != null)
					Error();
				yield break;
			}

			// On success it yields one frame and ends.
			yield return null;
		}

		
		/// <summary>
		/// 支払いが出来ない場合のコールバック
		/// </summary>
		/// <param name="message">null</param>
		public void OnCannotMakePayment( string message )
		{
			// Both the raw message and the localized text stay in actionMessage, because both are
			// appended.
			actionMessage += addMessage (message);
			DeviceConsole.Log("-OZ-:OnCannotMakePayment");
			//支払いスキップ状態に設定
			state = State.CannotMakePayment;
			//エラーメッセージに作成
			actionMessage += Localization.Get("payment_text_on_cannot_make_payment");
			//エラー処理をコール
			if (Error != null)
				Error();
		}


		/// <summary>
		/// 購入処理でリクエストが失敗した
		/// </summary>
		/// <param name="message">エラー理由</param>
		public void OnPaymentTransactionPurchasedRequestFailed( string message )
		{
			//支払い失敗状態に設定
			state = State.PaymentTransactionPurchasedRequestFailed;
			// The raw message appended here is overwritten two lines later, since addActionMessage
			// always returns empty, so actionMessage ends as the localized text alone.
			actionMessage += addMessage (message);
			DeviceConsole.Log("-OZ-:OnPaymentTransactionPurchasedRequestFailed : " + nullCheckString(message));
			//エラーメッセージに作成
			actionMessage = Localization.Get("payment_text_on_payment_transaction_purchased_request_failed") + addActionMessage (actionMessage);
			//エラー処理をコール
			if (Error != null)
				Error();
		}


		/// <summary>
		/// 購入処理がキャンセルされた
		/// </summary>
		/// <param name="message">null</param>
		public void OnPaymentTransactionCancel( string message )
		{
			//支払いスキップ状態に設定
			state = State.PaymentTransactionCancel;
			// As with the failure handler, only the localized cancel text remains when Error runs.
			actionMessage += addMessage (message);
			DeviceConsole.Log("-OZ-:OnPaymentTransactionCancel : " + nullCheckString(message));
			//エラーメッセージに作成
			actionMessage = Localization.Get("payment_text_on_payment_transaction_cancel");
			//エラー処理をコール
			if (Error != null)
				Error();
		}


		/// <summary>
		/// 購入処理のPostRequestの準備が完了した(解析用に設けられているが特に必要ない)
		/// </summary>
		/// <param name="message">サーバデータ</param>
		public void OnPaymentTransactionPurchasedPrepareRequest( string message )
		{
			// Only records the message.
			actionMessage += addMessage (message);
			DeviceConsole.Log("-OZ-:OnPaymentTransactionPurchasedPrepareRequest : " + nullCheckString(message));
		}


		/// <summary>
		/// 購入処理が完了した
		/// </summary>
		/// <param name="message">JSON形式のItemResult</param>
		public void OnPaymentTransactionPurchasedPostRequest( string message )
		{
			//支払い成功状態に設定
			state = State.PaymentTransactionPurchasedPostRequest;
			// Success notifies through ShowMessage rather than Error, and actionMessage ends as
			// the localized success text.
			actionMessage += addMessage (message);
			DeviceConsole.Log("-OZ-:OnPaymentTransactionPurchasedPostRequest : " + nullCheckString(message));
			//エラーメッセージに作成
			actionMessage = Localization.Get("payment_text_on_payment_transaction_purchased_post_request");
			
			//エラー処理をコール
			if (ShowMessage != null)
				ShowMessage();
		}


		/// <summary>
		/// 購入処理の結果が異常だった
		/// </summary>
		/// <param name="message">トランザクションStatus失敗理由</param>
		public void OnPaymentTransactionStateFailed( string message )
		{
			//支払い失敗状態に設定
			state = State.PaymentTransactionStateFailed;
			// Same pattern as the request-failed handler: a failure state, the localized text
			// alone, then Error.
			actionMessage += addMessage (message);
			DeviceConsole.Log("-OZ-:OnPaymentTransactionStateFailed : " + nullCheckString(message));
			//エラーメッセージに作成
			actionMessage = Localization.Get("payment_text_on_payment_transaction_state_failed") + addActionMessage (actionMessage);
			//エラー処理をコール
			if (Error != null)
				Error();
		}


		/// <summary>
		/// 購入処理のPrepareRequestの準備が完了した(if(Application.isEditor)で押せる)
		/// </summary>
		/// <param name="message">JSON形式のorder_id</param>
		public void OnPaymentTransactionPurchasing( string message )
		{
			// Only records the message.
			actionMessage += addMessage (message);
			DeviceConsole.Log("-OZ-:OnPaymentTransactionPurchasing : " + nullCheckString(message));
		}


		/// <summary>
		/// AndroidのIAndroidPaymentProductCallbackから来る方。PurchasedRequestFailed
		/// </summary>
		/// <param name="message">Message.</param>
		public void onPaymentTransactionPurchasedRequestFailed(string message)
		{
			// Forwards to the capitalized handler.
			OnPaymentTransactionPurchasedRequestFailed(message);
		}


		/// <summary>
		/// AndroidのIAndroidPaymentProductCallbackから来る方。PurchasedPrepareRequest
		/// </summary>
		/// <param name="message">Message.</param>
		public void onPaymentTransactionPurchasedPrepareRequest(string message)
		{
			// Forwards to the capitalized handler.
			OnPaymentTransactionPurchasedPrepareRequest(message);
		}


		/// <summary>
		/// AndroidのIAndroidPaymentProductCallbackから来る方。PurchasedPostRequest
		/// </summary>
		/// <param name="message">Message.</param>
		public void onPaymentTransactionPurchasedPostRequest(string message)
		{
			// Forwards to the success handler.
			OnPaymentTransactionPurchasedPostRequest(message);
		}


		/// <summary>
		/// AndroidのIAndroidPaymentProductCallbackから来る方。消費処理終了
		/// </summary>
		/// <param name="message">Message.</param>
		public void onPaymentTransactionPurchasedFinished(string message)
		{
			// Records only; it changes no state and calls no delegate.
			actionMessage += addMessage (message);
			DeviceConsole.Log("-OZ-:onPaymentTransactionPurchasedFinished : " + nullCheckString(message));
		}


		/// <summary>
		/// AndroidのIAndroidPaymentProductCallbackから来る方。キャンセルされた場合
		/// </summary>
		/// <param name="message">Message.</param>
		public void onPaymentTransactionCancel(string message)
		{
			// Forwards to the cancel handler.
			OnPaymentTransactionCancel(message);
		}


		/// <summary>
		/// 購入処理が開始されたことを通知
		/// </summary>
		/// <param name="message">ダミー文字列</param>
		public void onStartBillingSuccess(string message)
		{
			// Only records the message.
			actionMessage += addMessage (message);
			DeviceConsole.Log("-OZ-:onStartBillingSuccess : " + nullCheckString(message));
		}


		/// <summary>
		/// 支払い済みであることを示す
		/// </summary>
		/// <param name="message">エラー内容</param>
		public void onStartBillingItemAlreadyOwnerd(string message)
		{
			//支払い失敗状態に設定
			state = State.BillingItemAlreadyOwnerd;
			// An already-owned item is reported as an error, with the localized text alone in
			// actionMessage.
			actionMessage += addMessage (message);
			DeviceConsole.Log("-OZ-:onStartBillingItemAlreadyOwnerd : " + nullCheckString(message));
			//エラーメッセージに作成
			actionMessage = Localization.Get("payment_text_on_start_billing_item_already_ownerd");
			//エラー処理をコール
			if (Error != null)
				Error();
		}


		/// <summary>
		/// 購入処理にて例外が発生
		/// </summary>
		/// <param name="message">スタックトレース</param>
		public void onStartBillingException(string message)
		{
			// Exceptions use the code-mapped text and ErrorForce, like the other exception
			// callbacks.
			DeviceConsole.Log("-OZ-:onStartBillingException : " + nullCheckString(message));
			actionMessage = GetErrormessageByExceptionmessage ( message );
			//エラー画面は遷移後に表示する為別で用意
			if (ErrorForce != null)
				ErrorForce();
		}


		/// <summary>
		/// 購入品消費処理が成功
		/// </summary>
		/// <param name="message">null</param>
		public void onConsumeSuccess(string message)
		{
			// Consume success and failure only record the message, with no state change or
			// notification.
			actionMessage += addMessage (message);
			DeviceConsole.Log("-OZ-:onConsumeSuccess : " + nullCheckString(message));
		}


		/// <summary>
		/// 購入品消費処理が失敗
		/// </summary>
		/// <param name="message">null</param>
		public void onConsumeFailed(string message)
		{
			// Records only, the same as consume success.
			actionMessage += addMessage (message);
			DeviceConsole.Log("-OZ-:onConsumeFailed : " + nullCheckString(message));
		}


		/// <summary>
		/// 購入品消費処理にて例外が発生する場合がある
		/// </summary>
		/// <param name="message">スタックトレース</param>
		public void onConsumeException(string message)
		{
			// Same mapping and ErrorForce as the other exception callbacks.
			DeviceConsole.Log("-OZ-:onConsumeException : " + nullCheckString(message));
			actionMessage = GetErrormessageByExceptionmessage ( message );
			//エラー画面は遷移後に表示する為別で用意
			if (ErrorForce != null)
				ErrorForce();
		}
		#endregion

		#region Restore

		/// <summary>StoreKitのリストアを行う</summary>
		public void Restore_StoreKit()
		{
			// Clears the message, then restores with force_restore set to true.
			DeviceConsole.Log("-OZ-:Restore_StoreKit");
			actionMessage = string.Empty;
			Restore (true);
		}


		/// <summary>
		/// リストアを開始する
		/// </summary>
		/// <param name="force_restore">強制的にリストアするか</param>
		public void Restore( bool force_restore = false )
		{
			// Restoreing is set before the native call so that CheckProduct's wait loop sees it.
			// The object's name, not the object itself, is passed along.
			DeviceConsole.Log("-OZ-:MobaFramework.RestorePayments");
			//リストア開始時に設定
			state = State.Restoreing;
			//OS(iOSかAndroid)に合わせて自分で書いたメソッドを呼ぶ
			MobaFramework.RestorePayments(gameObject.name, force_restore);
		}


		/// <summary>
		/// リストア要求を投げる前(iOS)
		/// </summary>
		/// <param name="message">サーバデータ</param>
		public void OnRestoreTransactionPrepareRequest( string message )
		{
			// Only records the message.
			actionMessage += addMessage (message);
			DeviceConsole.Log("-OZ-:OnRestoreTransactionPrepareRequest : " + nullCheckString(message));
		}


		/// <summary>
		/// リストアの為の購入履歴要求終了時に走る(iOS)
		/// </summary>
		/// <param name="message">JSON形式のItemResult</param>
		public void OnRestoreTransactionPostRequest( string message )
		{
			// Only records the message.
			actionMessage += addMessage (message);
			DeviceConsole.Log("-OZ-:OnRestoreTransactionPostRequest : " + nullCheckString(message));

		}


		/// <summary>
		/// リストア失敗した場合に走る(iOS)
		/// </summary>
		/// <param name="message">エラー内容</param>
		public void OnRestoreTransactionFailed( string message )
		{
			// Restore failure ends CheckProduct's Restoreing wait, leaving the localized text
			// alone.
			actionMessage += addMessage (message);
			DeviceConsole.Log("-OZ-:OnRestoreTransactionFailed : " + nullCheckString(message));
			//リストア失敗状態に設定
			state = State.RestoreFailed;
			//エラーメッセージに作成
			actionMessage = Localization.Get("payment_text_on_restore_failed") + addActionMessage (actionMessage);
			//エラー処理をコール
			if (Error != null)
				Error();
		}


		/// <summary>
		/// リストア後の成功(トランザクション終了時に走る)時に走る(iOS)
		/// </summary>
		/// <param name="message">null</param>
		public void OnRestoreTransactionFinished( string message )
		{
			// Raises ShowMessage but leaves `state` unchanged, so it does not end a Restoreing
			// wait by itself.
			actionMessage += addMessage (message);
			DeviceConsole.Log("-OZ-:OnRestoreTransactionFinished : " + nullCheckString(message));
			//エラー処理をコール
			if (ShowMessage != null)
				ShowMessage();
		}


		/// <summary>
		/// リストアのトランザクション終了に失敗
		/// </summary>
		/// <param name="message">null</param>
		public void OnRestoreCompletedTransactionsFailedWithError( string message )
		{
			// Same failure handling as the other restore failure callbacks.
			actionMessage += addMessage (message);
			DeviceConsole.Log("-OZ-:OnRestoreCompletedTransactionsFailedWithError : " + nullCheckString(message));
			//リストア失敗状態に設定
			state = State.RestoreFailed;
			//エラーメッセージに作成

			actionMessage = Localization.Get("payment_text_on_restore_failed") + addActionMessage (actionMessage);
			if (Error != null)
				Error();
		}


		/// <summary>
		/// リストアの為の購入履歴送信前
		/// </summary>
		/// <param name="message">サーバデータ</param>
		public void OnRestorePrepareRequest( string message )
		{
			// Only records the message.
			actionMessage += addMessage (message);
			DeviceConsole.Log("-OZ-:OnRestorePrepareRequest : " + nullCheckString(message));
		}


		/// <summary>
		/// リストアの為の購入履歴送信
		/// </summary>
		/// <param name="message">JSON形式のResult</param>
		public void OnRestorePostRequest( string message )
		{
			// Only records the message.
			actionMessage += addMessage (message);
			DeviceConsole.Log("-OZ-:OnRestorePostRequest : " + nullCheckString(message));
		}


		/// <summary>
		/// AndroidのIAndroidRestoreCallbackから来る方。リストア失敗
		/// </summary>
		/// <param name="message">Message.</param>
		public void OnRestoreFailed( string message )
		{
			// Sets RestoreFailed, keeps only the localized text and raises Error.
			actionMessage += addMessage (message);
			DeviceConsole.Log("-OZ-:OnRestoreFailed : " + nullCheckString(message));

			//リストア失敗状態に設定
			state = State.RestoreFailed;
			//エラーメッセージに作成
			actionMessage = Localization.Get("payment_text_on_restore_failed") + addActionMessage (actionMessage);
			if (Error != null)
				Error();
		}


		/// <summary>
		/// リストアの為の処理終了
		/// </summary>
		/// <param name="message">JSON形式のResult</param>
		public void OnRestoreFinished( string message )
		{
			// Restored ends CheckProduct's Restoreing wait, and ShowMessage is raised.
			actionMessage += addMessage (message);
			DeviceConsole.Log("-OZ-:OnRestoreFinished : " + nullCheckString(message));
			//リストア成功状態に設定
			state = State.Restored;

			if (ShowMessage != null)
				ShowMessage();
		}


		/// <summary>
		/// リストアにおいてPrepareRequestの失敗
		/// </summary>
		/// <param name="message">サーバデータ</param>
		public void onRestorePrepareRequest(string message)
		{
			// Only records the message.
			actionMessage += addMessage (message);
			DeviceConsole.Log("-OZ-:onRestorePrepareRequest : " + nullCheckString(message));
		}


		/// <summary>
		/// リストアにおいてPostRequestの失敗
		/// </summary>
		/// <param name="message">サーバデータ</param>
		public void onRestorePostRequest(string message)
		{
			// Only records the message.
			actionMessage += addMessage (message);
			DeviceConsole.Log("-OZ-:onRestorePostRequest : " + nullCheckString(message));
		}


		/// <summary>
		/// AndroidのIAndroidRestoreCallbackから来る方。リストア終了
		/// </summary>
		/// <param name="message">null</param>
		public void onRestoreFinished(string message)
		{
			// Same effect as OnRestoreFinished: Restored, then ShowMessage.
			actionMessage += addMessage (message);
			DeviceConsole.Log("-OZ-:onRestoreFinished : " + nullCheckString(message));
			//リストア成功状態に設定
			state = State.Restored;
			if (ShowMessage != null)
				ShowMessage();
		}


		/// <summary>
		/// AndroidのIAndroidRestoreCallbackから来る方。リストア失敗
		/// </summary>
		/// <param name="message">Message.</param>
		public void onRestoreFailed(string message)
		{
			// Same effect as OnRestoreFailed.
			actionMessage += addMessage (message);
			DeviceConsole.Log("-OZ-:onRestoreFailed : " + nullCheckString(message));
			//リストア失敗状態に設定
			state = State.RestoreFailed;
			//エラーメッセージに作成
			actionMessage = Localization.Get("payment_text_on_restore_failed") + addActionMessage (actionMessage);
			if (Error != null)
				Error();
		}


		/// <summary>
		/// AndroidのIAndroidRestoreCallbackから来る方。リストア失敗(例外)
		/// </summary>
		/// <param name="message">Message.</param>
		public void onRestoreException(string message)
		{
			// Unlike the other exception callbacks, this one uses the restore failure text and
			// Error rather than the code mapping and ErrorForce.
			actionMessage += addMessage (message);
			DeviceConsole.Log("-OZ-:onRestoreException : " + nullCheckString(message));
			//エラーメッセージに作成
			state = State.RestoreFailed;
			actionMessage = Localization.Get("payment_text_on_restore_failed") + addActionMessage (actionMessage);
			if (Error != null)
				Error();
		}
	
		#endregion
	
		#region Restore Num

		/// <summary>リストア数の取得を開始する</summary>
		public void GetRestoreItemNum()
		{
			// The result arrives through onRestoreNum or onRestorePaymentNumException.
			state = State.GettingRestoreNum;

			DeviceConsole.Log("-OZ-:paymentMnanager GetRestoreItemNum");
			MobaFramework.GetRestoreItemNum(gameObject.name);
		}


		/// <summary>
		/// リストア数発見時に呼ばれる
		/// </summary>
		/// <param name="message">リストアした数</param>
		public void onRestoreNum(string message)
		{
			// The count string replaces actionMessage, which is where callers read it from.
			actionMessage = message;
			DeviceConsole.Log("-OZ-:paymentMnanager onRestoreNum : " + nullCheckString(message));
			state = State.GetRestoreNumSuccess;
		}


		/// <summary>
		/// リストア数の取得時にエラー
		/// </summary>
		/// <param name="message">スタックトレース</param>
		public void onRestorePaymentNumException(string message)
		{
			// The exception text replaces actionMessage, and `state` marks the error.
			actionMessage = message;
			DeviceConsole.Log("-OZ-:paymentMnanager onRestorePaymentNumException : " + nullCheckString(message));
			state = State.GetRestoreNumError;
		}
		#endregion

		#region Method
		
		//データ文から必要な情報を取り出す

		/// <summary>
		/// Stackトレースからエラーメッセージを取り出す
		/// </summary>
		/// <returns>エラーメッセージ</returns>
		/// <param name="mess">スタックトレース</param>
		private string GetErrormessageByExceptionmessage ( string mess )
		{
			// -1 stays in place when no code is found and falls to the default case.
			int errorCode = -1;

			// Only the last character is read as the code. For example, "…service response error
			// code:7" gives 7, while "…code:12" gives 2 and so returns the raw message.
			if (!string.IsNullOrEmpty (mess) && mess.IndexOf ("service response error code:") >= 0) {
				errorCode = ObnedorTools.ToInt(mess.Substring (mess.Length - 1), 0);
			}

			// Codes 0, 1 and 3 to 8 map to localized texts, and any other code returns the message
			// unchanged, even when it is null or empty.
			switch (errorCode) {
			case 0:
				//ストア側来ている部品が足りないか、古いです
				return Localization.Get("payment_text_exception_error_message_0");
			case 1:
				//ストア側の問題。
				return Localization.Get("payment_text_exception_error_message_1");
			case 3:
				//支払いに失敗しました
				return Localization.Get("payment_text_exception_error_message_3");
			case 4:
				//支払いに失敗しました
				return Localization.Get("payment_text_exception_error_message_4");
			case 5:
				//ストア側の問題。
				return Localization.Get("payment_text_exception_error_message_5");
			case 6:
				//表示されてはいけないエラー
				return Localization.Get("payment_text_exception_error_message_6");
			case 7:
				//すでに購入済みです
				return Localization.Get("payment_text_exception_error_message_7");
			case 8:
				//ストア側の問題。
				return Localization.Get("payment_text_exception_error_message_8");
			default:
				//通信エラーです
				return mess;
			}
		}


		/// <summary>
		/// エラーメッセージを改行して返す
		/// </summary>
		/// <param name="mess">エラーメッセージ</param>
		private string addMessage ( string mess )
		{
			// Null or empty adds nothing, and anything else gets a newline, so successive
			// callbacks build a log: "a" then "b" gives "a\nb\n".
			if (string.IsNullOrEmpty (mess)) {
				return string.Empty;
			}
			//nullじゃなければ改行を入れます
			return mess + "\n";
		}


		/// <summary>
		/// アクションメッセージを加える
		/// </summary>
		/// <returns>アクションメッセージ</returns>
		/// <param name="act">Actionエラー</param>
		private string addActionMessage ( string act )
		{
			//非表示
			return string.Empty;
		}


		/// <summary>
		/// nullのときにnullとして表示してくれる
		/// </summary>
		/// <returns>チェックしたあとのオブジェクト</returns>
		/// <param name="mess">null存在</param>
		private string nullCheckString(string mess)
		{
			// Null and empty strings both print as "null"; the result is used only in log lines.
			if (string.IsNullOrEmpty(mess)) {
				return "null";
			}
			return mess;
		}
		#endregion
	}
}
