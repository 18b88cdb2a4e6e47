// Stand-in for the MobaFramework SDK (Obnedor's platform, sign-in and billing plugin): UUID, request headers, base host path, and a store that never takes payment.
using System;
using System.Collections.Generic;
using UnityEngine;
using Obnedor.MobaFrameworkUnity;

namespace Obnedor
{
	public static class MobaFramework
	{
		/// <summary>Environment variable with the game server's base URL (e.g. http://127.0.0.1:8787).
		/// When unset: http://127.0.0.1:PORT with PORT from GAME_SERVER_PORT, else the game-server stand-in's default port.</summary>
		public const string BaseUrlVariable = "GAME_SERVER_URL";

		/// <summary>Resource (JSON: {"PRODUCT_ID": {"price", "priceLocale", "title", "description"}}) listing the store's products.
		/// Without it the store knows every product asked for, with empty price/title/description.</summary>
		public const string ProductsResource = "MobaFrameworkProducts";

		/// <summary>For tests only (internal, visible to Game.Tests alone): when true, PaymentProduct answers purchased instead of cancelled.
		/// Nothing but a test's own code may set it.</summary>
		internal static bool TestPurchaseSucceeds;

		const string UUIDKey = "MobaFramework.UUID";

		static string appVersion = string.Empty;
		static string baseHostpath = string.Empty;
		static readonly List<string> frameworkSites = new List<string>();

		public static void Init()
		{
			Debug.Log("MobaFramework: Init");
		}

		/// <summary>Keeps the app version for the request headers; the server.php address, keys and keychain names have no use here.</summary>
		public static void Setup(string serverPhpUrl, string appVersion, string accessKeyCrypt, string accessKeyIv,
		                         string sharedKeyCrypt, string sharedKeyIv, string keychainServiceName, string keychainGroup, string signature)
		{
			MobaFramework.appVersion = appVersion ?? string.Empty;
			Debug.Log("MobaFramework: Setup app version " + MobaFramework.appVersion);
		}

		/// <summary>Takes the base host path from the setting (GAME_SERVER_URL / GAME_SERVER_PORT).</summary>
		public static bool SetupBaseHostpath()
		{
			string url = Environment.GetEnvironmentVariable(BaseUrlVariable);
			if (string.IsNullOrEmpty(url)) {
				url = "http://127.0.0.1:" + GameServer.GameServerStandIn.ConfiguredPort();
			}
			baseHostpath = url.TrimEnd('/');
			return !string.IsNullOrEmpty(baseHostpath);
		}

		public static string GetBaseHostpath()
		{
			return baseHostpath;
		}

		public static void SetBaseHostpath(string path)
		{
			baseHostpath = path;
		}

		/// <summary>Registers a site the framework's requests go to.</summary>
		public static void AddFrameworkSite(string url)
		{
			if (!frameworkSites.Contains(url)) {
				frameworkSites.Add(url);
				Debug.Log("MobaFramework: site " + url);
			}
		}

		/// <summary>Headers for a request to the game server, as a JSON object of strings.</summary>
		public static string MakeHeaders()
		{
			var headers = new Dictionary<string, object>();
			headers["X-MobaFramework-UUID"] = GetUUID();
			headers["X-MobaFramework-AppVersion"] = appVersion;
			return MiniJSON.Json.Serialize(headers);
		}

		public static void Destroy()
		{
			Debug.Log("MobaFramework: Destroy");
		}

		/// <summary>The device's UUID: made once and kept in PlayerPrefs.</summary>
		public static string GetUUID()
		{
			if (!PlayerPrefs.HasKey(UUIDKey)) {
				PlayerPrefs.SetString(UUIDKey, Guid.NewGuid().ToString());
				PlayerPrefs.Save();
			}
			return PlayerPrefs.GetString(UUIDKey);
		}

		/// <summary>Forgets the UUID; the next GetUUID makes a new one.</summary>
		public static void ResetUUID()
		{
			PlayerPrefs.DeleteKey(UUIDKey);
			PlayerPrefs.Save();
		}

		/// <summary>No keychain here: there is no handover code to forget.</summary>
		public static void ResetKeychainHandoverCode()
		{
			Debug.Log("MobaFramework: ResetKeychainHandoverCode (no keychain)");
		}

		// ---- Store ----

		/// <summary>Asks the store for its products; answers onProductRequestInfo with the JSON list of product ids.</summary>
		public static bool GetProductList(string keyword, GameObject callbackObject)
		{
			if (callbackObject == null) {
				return false;
			}
			Dictionary<string, object> products = LoadProducts();
			List<string> ids = products == null ? new List<string>() : new List<string>(products.Keys);
			string message = MiniJSON.Json.Serialize(ids);
			MobaFrameworkMessenger.Send<IAndroidProductRequestCallback>(callbackObject, "onProductRequestInfo",
				callback => callback.onProductRequestInfo(message));
			return true;
		}

		/// <summary>The store's info for a product, or null when the product list resource does not have it.</summary>
		public static FWProductInfo GetProductInfo(string productId)
		{
			Dictionary<string, object> products = LoadProducts();
			var info = new FWProductInfo();
			info.productId = productId;
			if (products == null) {
				return info;
			}
			object entry;
			if (!products.TryGetValue(productId, out entry)) {
				return null;
			}
			var fields = entry as Dictionary<string, object>;
			if (fields != null) {
				info.price = Field(fields, "price");
				info.priceLocale = Field(fields, "priceLocale");
				info.title = Field(fields, "title");
				info.description = Field(fields, "description");
			}
			return info;
		}

		/// <summary>Starts buying a product. Answers cancelled (unpaid), unless a test set TestPurchaseSucceeds.</summary>
		public static bool PaymentProduct(FWProductInfo product, GameObject callbackObject)
		{
			if (product == null || callbackObject == null) {
				return false;
			}
			Debug.Log("MobaFramework: PaymentProduct " + product.productId);
			if (!TestPurchaseSucceeds) {
				MobaFrameworkMessenger.Send<IAndroidPaymentProductCallback>(callbackObject, "onPaymentTransactionCancel",
					callback => callback.onPaymentTransactionCancel(string.Empty));
				return true;
			}
			var result = new Dictionary<string, object>();
			result["product_id"] = product.productId;
			string message = MiniJSON.Json.Serialize(result);
			MobaFrameworkMessenger.Send<IAndroidPaymentProductCallback>(callbackObject, "onPaymentTransactionPurchasedPostRequest",
				callback => callback.onPaymentTransactionPurchasedPostRequest(message));
			MobaFrameworkMessenger.Send<IAndroidConsumeCallback>(callbackObject, "onConsumeSuccess",
				callback => callback.onConsumeSuccess(string.Empty));
			MobaFrameworkMessenger.Send<IAndroidPaymentProductCallback>(callbackObject, "onPaymentTransactionPurchasedFinished",
				callback => callback.onPaymentTransactionPurchasedFinished(string.Empty));
			return true;
		}

		/// <summary>Restores past purchases: there are none; answers onRestoreFinished to the named GameObject.</summary>
		public static void RestorePayments(string gameObjectName, bool forceRestore)
		{
			MobaFrameworkMessenger.Send<IAndroidRestoreCallback>(gameObjectName, "onRestoreFinished",
				callback => callback.onRestoreFinished(string.Empty));
		}

		/// <summary>Counts purchases to restore: none; answers onRestoreNum("0") to the named GameObject.</summary>
		public static void GetRestoreItemNum(string gameObjectName)
		{
			MobaFrameworkMessenger.Send<IAndroidRestoreNumCallback>(gameObjectName, "onRestoreNum",
				callback => callback.onRestoreNum("0"));
		}

		// ---- Google account ----

		/// <summary>Lets the user pick a Google account: there is none here, so the callback hears that it failed.</summary>
		public static void PickupAccount(string message, IAndroidGoogleAuthnationCallback callback, Action<string> onPicked)
		{
			MobaFrameworkMessenger.Post(() => {
				if (callback != null) {
					callback.onGoogleAuthnationFailed("no Google account");
				}
			});
		}

		/// <summary>Clears the handover code kept for an account: none is kept here, so it is done at once.</summary>
		public static void ClearAccountHandover(string account, IAndroidGoogleAuthnationCallback callback, Action<string> onCleared)
		{
			MobaFrameworkMessenger.Post(() => {
				if (onCleared != null) {
					onCleared(string.Empty);
				}
			});
		}

		static Dictionary<string, object> LoadProducts()
		{
			TextAsset text = Resources.Load<TextAsset>(ProductsResource);
			if (text == null) {
				return null;
			}
			return MiniJSON.Json.Deserialize(text.text) as Dictionary<string, object>;
		}

		static string Field(Dictionary<string, object> fields, string name)
		{
			object value;
			return fields.TryGetValue(name, out value) && value != null ? value.ToString() : string.Empty;
		}
	}
}
