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
		shopObject.BuyItem(Shop.productID, () => { }, () => { }, string.Empty);
	}
}
