/*
 * Drives the MainMenu shop end to end against scripted server answers. Each test writes answers
 * into a World, loads Title then MainMenu, and checks the request log, the scene's labels and the
 * feather counts held by DataManager. The server's shop list is matched against the store's
 * product list, so only items the store knows become frames, and those frames show the store's
 * price and title. A buy asks shop_ispurchase before the store. In the tested paths, bought
 * feathers are counted only once a later main_status answer arrives. Using a feather queues a
 * consume entry, which the next main_status request sends and its answer clears.
 */
using System.Linq;
using Obnedor;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;

namespace Game.Tests
{
	/// <summary>The shop of the MainMenu scene.</summary>
	public class ShopTests
	{
		/// <summary>
		/// Frames are named after these product ids, so the tests click and look up items by these
		/// strings.
		/// </summary>
		const string Feather = "google.jp.co.obtazo.alicehd.feather001";
		const string Platinum = "google.jp.co.obtazo.alicehd.platinum001";
		// item 100 and 110 are in the store's product list (stubs/MobaFramework/MobaFrameworkProducts.json), 120 is not
		const string ShopListAnswer = "{"
			+ "\"0\":{\"item_id\":\"100\",\"item_type\":\"item\",\"product_id\":\"" + Feather + "\",\"name\":\"緋色の羽根４枚\",\"title\":\"緋色の羽根４枚\","
			+ "\"message\":\"羽根のセット\",\"description\":\"羽根のセット\",\"price\":\"100円\",\"display\":\"0\",\"feathernum\":\"4\",\"freepath\":\"0\",\"curtaincall\":\"0\"},"
			+ "\"1\":{\"item_id\":\"110\",\"item_type\":\"item\",\"product_id\":\"" + Platinum + "\",\"name\":\"プラチナパック\",\"title\":\"プラチナパック\","
			+ "\"message\":\"パック\",\"description\":\"パック\",\"price\":\"1500円\",\"display\":\"0\",\"feathernum\":\"0\",\"freepath\":\"1\",\"curtaincall\":\"0\"},"
			+ "\"2\":{\"item_id\":\"120\",\"item_type\":\"item\",\"product_id\":\"google.jp.co.obtazo.alicehd.unknown\",\"name\":\"幻の品\",\"title\":\"幻の品\","
			+ "\"message\":\"\",\"description\":\"\",\"price\":\"9800円\",\"display\":\"0\",\"feathernum\":\"99\",\"freepath\":\"0\",\"curtaincall\":\"0\"}}";

		/// <summary>
		/// Each test writes its scene dump here, so a failed assertion can be read against what was
		/// on screen.
		/// </summary>
		readonly ITestOutputHelper output;
		public ShopTests(ITestOutputHelper output) { this.output = output; }

		/// <summary>
		/// An is_purchase of 1 lets a buy go on to the store, while the refusal test answers 0.
		/// </summary>
		static void ShopServer(World world)
		{
			// Server takes pairs of file name and answer text, and a later call overwrites the
			// same file; this is how tests change an answer partway through.
			world.Server("main_status.json", TitleTests.MainStatus, "main_news.json", "{}",
				"shop_list.json", ShopListAnswer, "shop_ispurchase.json", "{\"is_purchase\":1}");
		}

		/// <summary>Title (managers, main_status), then the MainMenu scene: its shop object checks the store, its frames list the items.</summary>
		static ShopObject OpenShop(World world)
		{
			// Title comes first and makes the main_status and main_news requests; MainMenu then
			// requests shop_list, twice as the first test shows.
			world.Load("Title");
			world.Load("MainMenu");
			return world.Find<ShopObject>();
		}

		/// <summary>A click on an item's frame opens its detail popup.</summary>
		static DetailItemPopup OpenDetail(World world, string productId)
		{
			// The click goes to the frame named by the product id; the assertion stops the test
			// here if the click reports no hit.
			Assert.True(Host.Click(productId));
			// Sixty frames give the popup time to open before it is looked up.
			Host.Frames(60);
			return world.Find<DetailItemPopup>();
		}

		/// <summary>
		/// Rewrites the base answer's pocket/stock pair and can append a consume_queue object; for
		/// example, MainStatus(3, 6) gives "pocket":3,"stock":6, which is four more stock feathers
		/// than the base 2. The Replace matches that exact text in TitleTests.MainStatus, and if
		/// that text changes, nothing is replaced.
		/// </summary>
		static string MainStatus(int pocket, int stock, string consumeQueue = null)
		{
			return TitleTests.MainStatus.Replace("\"pocket\":3,\"stock\":2", "\"pocket\":" + pocket + ",\"stock\":" + stock
				+ (consumeQueue == null ? "" : ",\"consume_queue\":" + consumeQueue));
		}

		[Fact]
		public void TheShopOffersOnlyWhatTheStoreKnowsWithTheStoresPriceAndTitle()
		{
			using (var world = new World()) {
				ShopServer(world);
				ShopObject shop = OpenShop(world);

				// Opening the menu requests shop_list twice; the later tests' request lists repeat
				// this count.
				Assert.Equal(new[] { "main_status", "main_news", "shop_list", "shop_list" }, world.Codes());
				// Only items 100 and 110 get frames. The names are sorted so the order in which
				// frames are created does not matter.
				Assert.Equal(new[] { Feather, Platinum }, Object.FindObjectsOfType(typeof(MainMenuShopFrame)).Select(f => f.name).OrderBy(n => n));
				StoreData feather = shop.GetItemParameterByItemID("100");
				// The price and title come from the store, not from the server's "100円" and name
				// fields.
				Assert.Equal("¥120", feather.price);
				Assert.Equal("緋色の羽根４枚 (アリスHD)", feather.title);
				Assert.Equal("110", shop.GetItemParameter(Platinum).itemID);
				// Item 120 is dropped entirely, and the int lookup at 2 also finds nothing, in
				// line with only two items being kept.
				Assert.Null(shop.GetItemParameterByItemID("120"));
				Assert.Null(shop.GetItemParameter(2));

				OpenDetail(world, Feather);
				string screen = Example.Show.Scene();
				output.WriteLine(screen);
				Assert.Contains("nameLabel: ストーリーを進めるのに必要な［緋色の羽根］４枚セット。", screen);
				Assert.Contains("featherNumLabel: 4", screen);
			}
		}

		/// <summary>
		/// TestPurchaseSucceeds is left false here, so the store cancels the purchase.
		/// </summary>
		[Fact]
		public void ABuyIsCancelledByTheStoreAndNothingIsGranted()
		{
			using (var world = new World()) {
				ShopServer(world);
				OpenShop(world);
				DetailItemPopup detail = OpenDetail(world, Feather);
				// had the client asked, the server would now answer 4 more stock feathers
				world.Server("main_status.json", MainStatus(3, 6));

				// Confirming sends shop_ispurchase first and only then asks the store.
				detail.OnTwoButton();
				Host.Frames(200);
				string screen = Example.Show.Scene();
				output.WriteLine(screen);

				// No main_status follows the cancel, so stock stays at the base 2 even though the
				// server would now answer 6.
				Assert.Equal(new[] { "main_status", "main_news", "shop_list", "shop_list", "shop_ispurchase" }, world.Codes());
				// The request carries the server's item id "100", not the product id.
				Assert.Equal("100", world.Param("shop_ispurchase", "item_id"));
				Assert.Contains("bodyLabel: payment_text_on_payment_transaction_cancel", screen);
				Assert.Contains("popup TwoButtonPopup", screen);
				Assert.Equal(2, DataManager.GetDataManager().limiterItems.StockFeatherNum);
			}
		}

		[Fact]
		public void APaidBuyShowsTheSuccessPopupThenTheGrantedItemArrives()
		{
			// The finally resets the static flag even when an assertion throws, so later tests get
			// the default cancel; the tests run one at a time, which this shared flag needs.
			try {
				using (var world = new World()) {
					ShopServer(world);
					OpenShop(world);
					DetailItemPopup detail = OpenDetail(world, Feather);
					MobaFramework.TestPurchaseSucceeds = true;
					// the store's receipt reached the server: it holds 4 more stock feathers
					world.Server("main_status.json", MainStatus(3, 6));

					detail.OnTwoButton();
					Host.Frames(120);
					string screen = Example.Show.Scene();
					output.WriteLine(screen);
					// Single fails when there is no popup titled buy_success or more than one.
					var success = Object.FindObjectsOfType(typeof(AliceBasePopup)).Cast<AliceBasePopup>().Single(p => p.Title == "buy_success");
					Assert.Equal("payment_text_buy_success_feather", success.Body);
					// While the popup is open, stock is still 2, because the last request was
					// shop_ispurchase.
					Assert.Equal(2, DataManager.GetDataManager().limiterItems.StockFeatherNum);
					Assert.Equal("shop_ispurchase", world.Codes().Last());

					// Closing the success popup leads to a main_status request; its answer of
					// stock 6 updates the count, and no popup is left.
					success.OnClose();
					Host.Frames(120);
					Assert.Equal("main_status", world.Codes().Last());
					Assert.Equal(6, DataManager.GetDataManager().limiterItems.StockFeatherNum);
					Assert.Null(Object.FindObjectOfType(typeof(PopupBase)));
				}
			} finally {
				MobaFramework.TestPurchaseSucceeds = false;
			}
		}

		[Fact]
		public void UsingAFeatherQueuesItAndTheServersAnswerClearsIt()
		{
			// Using a pocket feather lowers 3 to 2 and queues one entry with a transaction id. The
			// next main_status sends that entry in its queue field. An answer mapping the id to
			// "2000" removes the entry, and pocket 2 keeps the count at 2.
			using (var world = new World()) {
				world.Server("main_status.json", TitleTests.MainStatus, "main_news.json", "{}");
				world.Load("Title");
				DataManager data = DataManager.GetDataManager();

				Assert.True(data.UsePocketFeather());
				Assert.Equal(2, data.limiterItems.FeatherNum);
				string id = data.itemConsumeData.Single().transactionID;
				world.Server("main_status.json", MainStatus(2, 2, "{\"" + id + "\":\"2000\"}"));

				// Reloading Title makes the main_status request that carries the queue.
				Application.LoadLevel("Title");
				Host.Frames(200);
				Assert.Contains("\"transaction_id\":\"" + id + "\"", world.Param("main_status", "queue"));
				Assert.Empty(data.itemConsumeData);
				Assert.Equal(2, data.limiterItems.FeatherNum);
			}
		}

		// ---- rules and error paths of buying and of the feather queue ----

		[Fact]
		public void AnItemTheServerSaysIsBoughtAlreadyNeverReachesTheStore()
		{
			using (var world = new World()) {
				ShopServer(world);
				ShopObject shop = OpenShop(world);
				// An is_purchase of 0 means the server refuses the buy.
				world.Server("shop_ispurchase.json", "{\"is_purchase\":0}");

				// A product id the shop does not know is rejected at once with false.
				Assert.False(shop.BuyItem("google.jp.co.obtazo.alicehd.unknown", () => { }, () => { }, string.Empty));
				bool error = false;
				// Platinum is accepted at first, then the server's refusal shows
				// payment_text_product without reaching the store, so no cancel text appears; the
				// popup's left button runs the error callback.
				Assert.True(shop.BuyItem(Platinum, () => { }, () => error = true, string.Empty));
				Host.Frames(120);
				string screen = Example.Show.Scene();
				Assert.Contains("bodyLabel: payment_text_product", screen);
				Assert.DoesNotContain("payment_text_on_payment_transaction_cancel", screen);
				Object.FindObjectOfType<TwoButtonPopup>().OnLeftButton();
				Assert.True(error);
			}
		}

		[Fact]
		public void WithoutAShopListNothingIsOfferedOrBought()
		{
			using (var world = new World()) {
				ShopServer(world);
				// Malformed JSON makes the shop list unreadable.
				world.Server("shop_list.json", "{broken");
				ShopObject shop = OpenShop(world);
				// Six hundred frames give the payment manager time to reach its failed state and
				// show the connection popup.
				Host.Frames(600);

				Assert.Equal(PaymentManager.State.FailedInitializeNotGetList, shop.GetComponent<PaymentManager>().state);
				Assert.Empty(Object.FindObjectsOfType(typeof(MainMenuShopFrame)));
				Assert.Equal("connection_error", world.Find<AliceBasePopup>().Title);
				// With no list, the buy is refused even for a known product id.
				Assert.False(shop.BuyItem(Feather, () => { }, () => { }, string.Empty));
			}
		}

		[Fact]
		public void FeathersRunOutAndAFailedQueueEntryDropsTheWholeQueue()
		{
			using (var world = new World()) {
				// The player starts with no pocket feathers and one stock feather.
				world.Server("main_status.json", MainStatus(0, 1), "main_news.json", "{}");
				world.Load("Title");
				DataManager data = DataManager.GetDataManager();

				// With no pocket feather, the use fails and nothing is queued.
				Assert.False(data.UsePocketFeather());
				Assert.Empty(data.itemConsumeData);
				// The one stock feather can be used once; the second use fails and leaves both
				// counts at zero.
				Assert.True(data.UseStockFeather());
				Assert.False(data.UseStockFeather());
				Assert.True(data.limiterItems.StockFeatherNum == 0 && data.limiterItems.FeatherNum == 0);
				// Adding 9 is capped at FeatherNumMax.
				data.limiterItems.AddFeatherNum(9);
				Assert.Equal(LimiterItems.FeatherNumMax, data.limiterItems.FeatherNum);
				Assert.True(data.UsePocketFeather());
				string[] ids = data.itemConsumeData.Select(q => q.transactionID).ToArray();
				// One entry comes from the stock use and one from this pocket use.
				Assert.Equal(2, ids.Length);
				// The first entry is answered "2000" and the second "4000".
				world.Server("main_status.json", MainStatus(3, 0, "{\"" + ids[0] + "\":\"2000\",\"" + ids[1] + "\":\"4000\"}"));

				Application.LoadLevel("Title");
				Host.Frames(200);
				// A non-"2000" code still empties the whole queue, and the failing entry is logged
				// with its code and id.
				Assert.Empty(data.itemConsumeData);
				Assert.Contains(Host.Log, l => l.Contains("QueueError : 4000 , " + ids[1]));
			}
		}
	}
}
