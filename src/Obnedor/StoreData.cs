/*
 * Describes one shop product, built from an API dictionary and then optionally overlaid with
 * store-supplied text. Each field is filled only when its key is present, so missing strings stay
 * null and missing numbers stay 0. OverridePrice marks the product invalid when given null. When
 * the store product ID matches, it replaces price, title and description wherever the new value is
 * non-empty.
 */
using System;
using System.Collections.Generic;

using Obnedor.UniLib;

namespace Obnedor
{
	public class StoreData
	{
		public string itemID { get; private set;}
		public string productID { get; private set;}
		public string linkProductID { get; private set;}

		public int featherNum { get; private set;}
		public int crystalNum { get; private set; }
		public int freepass { get; private set;}

		public int curtaincall { get; private set;}

		public string price { get; private set;}
		public string title { get; private set;}
		public string description { get; private set;}
		public int display { get; private set;}

		public bool productValid { get; private set;}

		public StoreData(Dictionary<string, object> data)
		{
			// API から読み込んだデータを格納

			if (data.ContainsKey("item_id")) {
				this.itemID = data ["item_id"].ToString();
			}
			if (data.ContainsKey("product_id")) {
				this.productID = data ["product_id"].ToString();
			}
			if (data.ContainsKey("link_item_id")) {
				this.linkProductID = data["link_item_id"].ToString();
			}
			if (data.ContainsKey("feathernum")) {
				this.featherNum = ObnedorTools.ToInt(data ["feathernum"],0);
			}
			if (data.ContainsKey ("crystalnum")) {
				this.crystalNum = ObnedorTools.ToInt(data["crystalnum"],0);
			}
			// The free pass count is read from the key freepath.
			if (data.ContainsKey ("freepath")) {
				this.freepass = ObnedorTools.ToInt(data ["freepath"],0);
			}
			if (data.ContainsKey ("curtaincall")) {
				this.curtaincall = ObnedorTools.ToInt(data ["curtaincall"],0);
			}
			if (data.ContainsKey ("price")) {
				this.price = data ["price"].ToString();
			}
			if (data.ContainsKey ("title")) {
				this.title = data ["title"].ToString();
			}
			if (data.ContainsKey ("description")) {
				this.description = data ["description"].ToString();
			}
			if (data.ContainsKey ("display")) {
				this.display = ObnedorTools.ToInt(data ["display"],0);
			}
			// Every constructed product starts valid. Only a null argument to OverridePrice clears
			// this flag.
			this.productValid = true;
		}

		public void OverridePrice(FWProductInfo fwpi)
		{
			if (fwpi == null) {
				this.productValid = false;
				return;
			}

			string productid = fwpi.productId;
			// CompareTo returns 0 only for equal strings. A mismatched product leaves every field,
			// including productValid, unchanged.
			if (productid.CompareTo (this.productID) == 0) {
				// Concatenating with an empty string turns a null priceLocale into an empty
				// string, so the length test below keeps the old price.
				string formatprice = string.Empty + fwpi.priceLocale;

				if (formatprice.Length > 0) this.price = formatprice;

				if (fwpi.title.Length > 0) this.title = fwpi.title;
				if (fwpi.description.Length > 0) this.description = fwpi.description;
			}
		}
	}
}
