/*
 * Builds the shop list. Start waits for the ShopObject's product check, fetches the list from the
 * server, and adds one clickable labeled frame for each product that has store data. If that
 * fails, a connection error popup offers a retry.
 */
using UnityEngine;
using System.Collections;
using Obnedor;

/// <summary>
/// メインメニュー（ショップ）
/// </summary>
public class MainMenuSceneManager : MainMenuSceneBase
{
	/// <summary>
	/// 初期化
	/// </summary>
	protected override void Start()
	{
		base.Start();
		StartCoroutine(CreateShop());
	}

	/// <summary>
	/// ストアの商品確認を待ってから商品一覧を取得する
	/// </summary>
	private IEnumerator CreateShop()
	{
		ShopObject shopObject = FindObjectOfType<ShopObject>();
		// Polls once per frame and needs a ShopObject in the scene, such as the one the host's
		// MainMenu wiring creates.
		while (!shopObject.isCheckProductEnd())
		{
			yield return null;
		}
		SendShopList(shopObject.GetComponent<PaymentManager>());
	}

	/// <summary>
	/// 商品一覧：ストアにある商品ごとにフレームを作る
	/// </summary>
	private void SendShopList(PaymentManager payment)
	{
		CommunicationUtil.ShopList((result) =>
		{
			try
			{
				ShopList shopList = new ShopList(result, payment.itemList);
				foreach (ShopList.Shop shop in shopList.Shops.Values)
				{
					if (shop.storeData != null)
					{
						CreateFrame(shop);
					}
				}
			}
			catch (System.Exception e)
			{
				// Retrying resends the whole request with the same PaymentManager.
				PopupUtil.OpenConnectionErrorPopup(result, () => SendShopList(payment));
				DeviceConsole.Log("-SH-:Exception " + e);
			}
		});
	}

	/// <summary>
	/// 商品フレーム（商品名のラベル、クリックで商品詳細）
	/// </summary>
	private void CreateFrame(ShopList.Shop shop)
	{
		// The frame's GameObject is named after the product ID and placed as a child of this
		// manager.
		GameObject go = new GameObject(shop.productID);
		go.transform.parent = transform;
		go.AddComponent<UILabel>().text = shop.name;
		MainMenuShopFrame frame = go.AddComponent<MainMenuShopFrame>();
		frame.Shop = shop;
		go.AddComponent<UIEventTrigger>().onClick.Add(new EventDelegate(() => OpenDetail(frame)));
	}

	/// <summary>
	/// 商品詳細ポップアップ
	/// </summary>
	private void OpenDetail(MainMenuShopFrame frame)
	{
		DetailItemPopup popup = PopupBase.Create<DetailItemPopup>();
		popup.ShopFrame = frame;
		popup.Show();
	}
}
