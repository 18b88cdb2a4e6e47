/*
 * Drives the store flow for one shop entry: on start it runs a restore and loads the product list,
 * then lets callers look up products and start purchases. Each purchase restores first, asks the
 * game server whether the item may be bought, then runs PaymentManager.PaymentProduct with
 * callbacks wired back into this class. Success shows a completion popup, restores again and calls
 * the success callback. Errors either go to the Title scene, or restore silently and take the
 * success path if that restore recovers the purchase. Restores run through RestorePopup and report
 * back through reStatus.
 */
using UnityEngine;
using System.Collections;
using System;

using Obnedor.UniLib;

namespace Obnedor {

	/// <summary>
	/// 商品オブジェクト
	/// </summary>
	public class ShopObject : MonoBehaviour {

		/// <summary>
		/// 強制遷移を飛ばすシーン
		/// </summary>
		private const string FORCE_TRANSITION_SCENE = "Title";


		private PaymentManager paymentManager;
		private System.Action ReturnCallBack;
		private System.Action SuccessCallBack;
		private System.Action	ErrorCallBack;
		private string SuccessMessage = String.Empty;
		/// <summary>
		/// Status copied from the last RestorePopup before it is destroyed; the success and error
		/// checks read it.
		/// </summary>
		private RestorePopup.Status reStatus;
		private static System.Action py;

	public ShopList.Shop Shop { get; set; }

	/// <summary>
	/// Awake(初期化)
	/// </summary>
	private void Awake () {
		paymentManager = GetComponent<PaymentManager>();
		// Forced payment errors are handled from the start, before any purchase wires the other
		// callbacks.
		paymentManager.ErrorForce = Error_Force;
	}
		
	/// <summary>
	/// Start(最初の画面)
	/// </summary>
	private IEnumerator Start () 
	{
		yield return StartCoroutine(CheckProduct());

		Indicator.Stop();
	}

	private void Update() 
	{}

	/// <summary>
	/// ゲームのリストア
	/// </summary>
	public IEnumerator RestoreData( bool bSilent ) 
	{
		DeviceConsole.Log ("-OZ-:ShopObject RestoreData");
		reStatus = RestorePopup.Status.Non;


		// Skips the restore confirmation. With bForce false, a failure finishes the popup instead
		// of forcing the Title scene.
		RestorePopup RP = RestorePopup.Create(this.gameObject , true, false, bSilent);


		while (RP.isFinish() == false)
		{
			yield return null;
		}

		//こちらのステータスを使う
		reStatus = RP.status;
		RP.DestroyObject();
		
		DeviceConsole.Log ("-OZ-:ShopObject RestoreData finished");
	}

	/// <summary>
	/// エラー時に戻る関数のセット
	/// </summary>
	/// <param name="callback">SceneButton.BuyStoneの商品選択一覧へ戻る関数.</param>
	public void SetCheckProductErrorReturnCallBack( Action callback )
	{
		ReturnCallBack = callback;
		
	}


	/// <summary>
	/// 商品の情報
	/// </summary>
	public StoreData GetItemParameter(int iID){
		if( paymentManager == null ) return null;
		if(!paymentManager.isCreateItemList) return null;
		// The index is counted down across the item list, so 0 or any negative value returns the
		// first item and 2 returns the third. Past the end, or before the list is built, the
		// result is null.
		foreach (StoreData item in paymentManager.itemList){
			if( iID <= 0 ){
				return item;
			}
			else{
				iID--;
			}
		}
		return null;	
	}

	/// <summary>
	///  商品の情報P-ID
	/// </summary>
	public StoreData GetItemParameter(string pid){
		if(!paymentManager.isCreateItemList) return null;
		foreach (StoreData item in paymentManager.itemList){
			if( item.productID.CompareTo(pid) == 0 ){
				return item;
			}
		}
		return null;	
	}

	/// <summary>
	/// 商品の情報
	/// </summary>
	public StoreData GetItemParameterByItemID(string IID){
		if(!paymentManager.isCreateItemList) return null;
		foreach (StoreData item in paymentManager.itemList){
			if( item.itemID.CompareTo(IID) == 0 ){
				return item;
			}
		}
		return null;	
	}

	/// <summary>
	/// 商品の情報取得に成功したか否か
	/// </summary>
	/// <returns></returns>
	public bool isCheckProductEnd() {
		return paymentManager.isCreateItemList;
	}

	/// <summary>
	/// ゲームストア取引可能アイテム Check
	/// </summary>
	/// <returns></returns>
	private IEnumerator CheckProduct()
	{
		Indicator.Show(90.0f);

		yield return StartCoroutine(RestoreData( false));

		DeviceConsole.Log ("-OZ-:start ShopObject CheckProduct");

		if( paymentManager == null ) DeviceConsole.Log ("-OZ-:paymentManager is null");
		
		Indicator.Show(90.0f);
		yield return StartCoroutine(paymentManager.CheckProduct());

		// The store's message is appended to the network error text after two blank lines.
		string _ErrMessage = "\n\n" + paymentManager.actionMessage;

		//ネットワークエラー
		if (paymentManager.state == PaymentManager.State.FailedInitialize)
		{
			// "行き場なし!!"
			DeviceConsole.Log ("-OZ-:PaymentManager.State.FailedInitialize");
			TwoButtonPopup p = PopupBase.Create<TwoButtonPopup>();
			p.SetTexts(Localization.Get("warning"), Localization.Get("payment_text_network_connection_error") + _ErrMessage );
			// ReturnCallBack is optional; OK still closes the popup when none was set.
			p.SetButtonLeft("ＯＫ", () =>
			                {
				if (ReturnCallBack != null)
				{
					ReturnCallBack();
				}

				p.Close();
			});
			p.Show();
			
			yield break;
		}
		else if( paymentManager.state == PaymentManager.State.FailedInitializeInvalid)
		{
			DeviceConsole.Log ("-OZ-:PaymentManager.State.FailedInitializeInvalid");
			TwoButtonPopup p = PopupBase.Create<TwoButtonPopup>();
			p.SetTexts(Localization.Get("warning"), Localization.Get("payment_text_network_connection_error") + _ErrMessage );
			p.SetButtonLeft("ＯＫ", () =>
			                {
				if (ReturnCallBack != null)
				{
					ReturnCallBack();
				}
				
				p.Close();
			});
			p.Show();
			
			yield break;
		}
		DeviceConsole.Log ("-OZ-:Fnish ShopObject CheckProduct");
	}

	public string GetOneFeatherProductID(){
		// Returns the first product that gives exactly one feather and no crystals. An empty
		// string means the list is loaded but nothing matches, "NG" means the list could not be
		// fetched, and null means neither state applies yet.
		if(paymentManager.isCreateItemList) {
			foreach (StoreData item in paymentManager.itemList){
				DeviceConsole.Log ("-OZ-:productID = " + item.productID);
				DeviceConsole.Log ("-OZ-:Crystal = " + item.crystalNum);
				DeviceConsole.Log ("-OZ-:featherNum = " + item.featherNum);
				if( item.crystalNum == 0 && item.featherNum == 1 ){
					return item.productID;
				}
			}
			return  String.Empty;
		}else if(paymentManager.state == PaymentManager.State.FailedInitializeNotGetList){	
			return "NG";
		}
		return null;
	}

	/// <summary>
	/// 商品の購入
	/// </summary>
	/// <param name="item_id">商品ID.</param>
	/// <param name="successCallBack">商品購入に成功した時に戻る場所.</param>
	/// <param name="errorCallBack">商品購入に失敗した時に戻る場所.</param>
	/// <param name="successMess">購入完了時に表示するメッセージ.</param>
	public bool BuyItem(string item_id, Action successCallBack, Action errorCallBack,string successMess )
	{
		// Stored even if the product is not found, so a later successful purchase may show this
		// message.
		SuccessMessage = successMess;
		DeviceConsole.Log ("-OZ-:BuyItem");
		string pid = GetProductID( item_id );
		DeviceConsole.Log ("-OZ-:BuyItem " + pid);
		// GetProductID returns item_id itself only when it equals some productID, so item_id must
		// already be a product ID. Otherwise false is returned and the callbacks are left as they
		// were.
		if( pid != null ){
			SuccessCallBack = successCallBack;
			ErrorCallBack = errorCallBack;
			StartCoroutine( StartPaymentProduct( pid ) );
			return true;
		}
		return false;
	}

	/// <summary>
	/// 課金処理を実際に行ったかどうか
	/// ネットワーク接続できず、途中でキャンセルされた場合は開始しない為、falseになる
	/// </summary>
	/// <returns>課金処理を実際に行ったかどうか</returns>
	public bool isBuyItemStarted() {
		// True only while PaymentManager stays in PaymentStart.
		if (paymentManager.state == PaymentManager.State.PaymentStart) {
			return true;
		} else {
			return false;
		}
	}

	/// <summary>
	/// 商品の購入開始
	/// </summary>
	/// <returns>課金処理による分岐</returns>
	public IEnumerator StartPaymentProduct( string pid )
	{
		Indicator.Show(90.0f);

		// "ゲームストアのリストア＋α"
		yield return StartCoroutine(RestoreData( false ));

		// "アイテム課金前の購入数チェック"
		SendShopIspurchase(pid);
	}


	private void SendShopIspurchase(string pid){
		Indicator.Show(90.0f);

		// The server is asked by item ID, mapped from the product ID; its reply decides whether
		// the store payment starts.
		CommunicationUtil.ShopIspurchase( GetItemIDfromProductID( pid ) , ( result ) =>
		{
			try
			{
				ShopIspurchase data = new ShopIspurchase(result);
				if(!data.IsPurchase){
					OpenErrorPopup();
				}else{
					// These are set before PaymentProduct so that its errors restore first and its
					// success shows ShowMessage.
					paymentManager.Error = Error_withRestore;
					paymentManager.ErrorForce = Error_Force;
					paymentManager.ShowMessage = ShowMessage;
					StartCoroutine(paymentManager.PaymentProduct(pid));
				}
			}
			catch( Exception e)
			{
				Indicator.Stop();

				// A failure with no result ends here, with only the indicator stopped.
				if (result == null)
					return;

				// 接続エラーのチェックを行う
				if( result.errorType == MFRequestErrorType.NotConnect )
				{
					PopupUtil.OpenOneButtonErrorPopup(ErrorCallBack,
					                                  Localization.Get("error_text_network_connection"));
				}
				else
				{
					// The retry button resends the same check for the same product.
					PopupUtil.OpenConnectionErrorPopup( result, () =>
					                                   {
						SendShopIspurchase(pid);
					});
				}
				DeviceConsole.Log ("-SH-:Exception " + e);
			}
		});
	}

	private void OpenErrorPopup()
	{
		TwoButtonPopup p = PopupBase.Create<TwoButtonPopup>();
		p.SetTexts(Localization.Get("info"), Localization.Get("payment_text_product"));
		p.SetButtonLeft("ＯＫ", () =>
		                {
			if (ErrorCallBack != null ){
				ErrorCallBack();
			}	
			p.Close();
		});
		p.Show();
	}

	public string GetProductID(string item_id){
		// Unlike the lookups above, these do not check isCreateItemList; an empty list returns
		// null at once.
		if(paymentManager.itemList.Count <= 0 ) return null;
		foreach (StoreData item in paymentManager.itemList){
			if( item.productID.CompareTo(item_id) == 0 ){
				return item.productID;
			}
		}
		return null;
	}

	public string GetItemIDfromProductID(string pid){
		if(paymentManager.itemList.Count <= 0 ) return null;
		foreach (StoreData item in paymentManager.itemList){
			if( item.productID.CompareTo(pid) == 0 ){
				return item.itemID;
			}
		}
		return null;
	}

	/// <summary>
	/// 課金仮想通貨と、一部ボーナス分の購入完了メッセージを表示する
	/// </summary>
	private void ShowMessage() 
	{
		DeviceConsole.Log ("-OZ-:ShopObject ShowMessage");
		//Read Popup Message
		string successMessage;
		bool bMessageOverride = false;

		// "アイテムの購入完了ポップアップ"
		
		Indicator.Stop();

		// A non-empty message passed to BuyItem takes priority over the store's actionMessage.
		if( !string.IsNullOrEmpty(SuccessMessage) ){	
			bMessageOverride = true;
		}
		
		if (bMessageOverride)
		{
			successMessage = SuccessMessage;
		}
		else {
			successMessage = paymentManager.actionMessage;
		}
		
		AliceBasePopup p = PopupBase.Create<AliceBasePopup>();
		p.Title = Localization.Get("buy_success");
		
		if (Shop.freepass)
		{
			// "フリーパス購入完了"
			p.Body  = Localization.Get("payment_text_buy_success_freepath");
		}
		else if (Shop.curtaincall)
		{
			// "カーテンコール購入完了"
			p.Body = Localization.Get("payment_text_buy_success_curtaincall");
		}
		else
		{
			// "消費型:ルビー購入完了"
			DataManager dm = DataManager.GetDataManager();
			LimiterItems li = dm.limiterItems;
			// The body gets the success message, the current feather stock, and the stock plus
			// this shop's featherNum, so a stock of 3 and featherNum 5 give 3 and 8.
			p.Body = string.Format(Localization.Get("payment_text_buy_success_feather"), successMessage, li.StockFeatherNum, li.StockFeatherNum + Shop.featherNum);

		}
		
		p.IsDisableDisplayTouch = true;
		p.IsDisableBackKey = true;
		p.ShowOneButton();
		// Set before Show, so closing the popup starts the post-purchase restore.
		p.OnCloseFinish = () =>
		{
			SuccessCallBackStart();
		};
		p.Show();
	}
	
	/// <summary>
	/// 課金成功後、リストアを行い、その結果エラーならシーンチェンジ、成功なら課金成功後のActionを実施する
	/// </summary>
	private void SuccessCallBackStart() 
	{
		DeviceConsole.Log ("-OZ-:ShopObject SuccessCallBackStart");
		StartCoroutine(SuccessCallBackCheck());
	}

	private IEnumerator SuccessCallBackCheck()
	{
		DeviceConsole.Log ("-OZ-:ShopObject SuccessCallBackCheck");
		Indicator.Show(90.0f);
		yield return StartCoroutine(RestoreData( false ));

		// Only GetNumberError and RestoreError send the player to Title. Every other status,
		// including NetworkError and NotNeedRestore, runs SuccessCallBack.
		if( (reStatus == RestorePopup.Status.GetNumberError) || (reStatus == RestorePopup.Status.RestoreError) ){
			UnityEngine.Object.FindObjectOfType<AliceSceneBase>().SceneChange(FORCE_TRANSITION_SCENE, FadeManager.FadeType.Normal, null);
		}else{
			SuccessCallBack();
		}
	}

	/// <summary>
	/// 課金処理でエラー発生
	/// </summary>
	private void Error_Force()
	{
		string finalMessage = paymentManager.actionMessage;

		TwoButtonPopup p = PopupBase.Create<TwoButtonPopup>();
		p.SetTexts(Localization.Get("warning"), finalMessage);
		// The OK button changes scene without closing the popup.
		p.SetButtonLeft("ＯＫ", () =>
		                {
			UnityEngine.Object.FindObjectOfType<AliceSceneBase>().SceneChange(FORCE_TRANSITION_SCENE, FadeManager.FadeType.Normal, null);
		});
		p.Show();
	}

	/// <summary>
	/// 課金処理でエラー発生、その前にリストアから始める
	/// </summary>
	private void Error_withRestore() 
	{
		DeviceConsole.Log ("-OZ-:ShopObject Error");
		Indicator.Stop();

		// Read now, before the silent restore starts.
		string errMessage = (paymentManager.actionMessage);
		
		ErrorCallBackStart(errMessage);
	}

	/// <summary>
	/// 課金処理でエラー発生、リストア後にエラー関数を実行する
	/// </summary>
	private void ErrorCallBackStart( string ErrMessage ) 
	{
		DeviceConsole.Log ("-OZ-:ShopObject ErrorCallBackStart");

		StartCoroutine(ErrorCallBackCheck(ErrMessage));
	}

	private IEnumerator ErrorCallBackCheck(string mess)
	{
		DeviceConsole.Log ("-OZ-:ShopObject ErrorCallBackCheck");
		
		Indicator.Show(90.0f);
		// Restores silently. RestoreSuccess means the purchase came through the restore, so the
		// success callback runs instead of the error popup.
		yield return StartCoroutine(RestoreData( true ));
		Indicator.Stop();
		if(reStatus == RestorePopup.Status.RestoreSuccess){
			SuccessCallBack();
		}
		else
		{
			TwoButtonPopup p = PopupBase.Create<TwoButtonPopup>();
			p.SetTexts(Localization.Get("warning"), mess);
			p.SetButtonLeft("ＯＫ", () =>
			                {
				if (ErrorCallBack != null)
				{
					ErrorCallBack();
				}
				p.Close();
			});
			p.Show();
		}
	}
}
}
