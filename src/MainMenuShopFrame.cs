using UnityEngine;
using Obnedor;

/// <summary>
/// ショップの商品フレーム
/// </summary>
public class MainMenuShopFrame : MonoBehaviour
{
	/// <summary>
	/// 商品
	/// </summary>
	public ShopList.Shop Shop { get; set; }

	/// <summary>
	/// 購入ボタン（DetailItemPopup から SendMessage で呼ばれる）
	/// </summary>
	private void OnBuyButton()
	{
		var shopObject = FindObjectOfType<ShopObject>();
		// The product is set on the shared ShopObject before the purchase starts.
		shopObject.Shop = Shop;
		shopObject.BuyItem(Shop.productID, OnBought, () => { }, string.Empty);
	}

	/// <summary>
	/// 購入完了：付与された商品を main_status で受け取る
	/// </summary>
	private void OnBought()
	{
		// A new APICallMainStatus component is added for each completed purchase.
		StartCoroutine(gameObject.AddComponent<APICallMainStatus>().Call());
	}
}
