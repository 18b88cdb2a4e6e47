/*
 * Builds a catalogue of Shop entries keyed by item id text. Entries come either from a shop-list
 * response merged with store data, or from store data alone. SetData reads entries keyed "0"
 * through Count-1 and copies each present, non-null field. It then attaches the first StoreData
 * whose itemID string equals the shop's item id. The StoreData-only constructor maps store fields
 * directly and leaves storeData unset. Both paths use Dictionary.Add, so two entries with the same
 * key throw ArgumentException.
 */
using System.Collections.Generic;
using System;
using UnityEngine;
using MiniJSON;
using Obnedor.UniLib;

namespace Obnedor
{
    /// <summary>
    /// ShopListレスポンスクラス
    /// </summary>
    public class ShopList : ApiDataBase
    {
        public class Shop
        {
            /// <summary>
            /// アイテムのシーケンスID
            /// </summary>
            public int itemID;

            /// <summary>
            /// アイテムタイプ
            /// </summary>
            public string itemType;

            /// <summary>
            /// 課金のプロダクトID
            /// </summary>
            public string productID;

            /// <summary>
            /// 商品名
            /// </summary>
            public string name;

            /// <summary>
            /// 説明
            /// </summary>
            public string message;

            /// <summary>
            /// 表示制御フラグ、0:表示、1:非表示
            /// </summary>
            public int display;

            /// <summary>
            /// リンク先のアイテムID
            /// </summary>
            public string linkItemID;

            /// <summary>
            /// 羽の加算数
            /// </summary>
            public int featherNum;

            /// <summary>
            /// フリーパス
            /// </summary>
            public bool freepass;

            /// <summary>
            /// カーテンコール
            /// </summary>
            public bool curtaincall;

            /// <summary>
            /// The matched StoreData for this item. It is null when nothing matched in SetData, and
            /// always null from the StoreData-only constructor.
            /// </summary>
            public StoreData storeData;
        }

        /// <summary>
        /// アイテムID keyに入ってるItemIDとShopIDは一緒
        /// </summary>
        public Dictionary<string, Shop> Shops
        {
            get;
            private set;
        }

        /// <summary>
        /// 取得したデータをもとに情報をセットする
        /// </summary>
        /// <param name="data"></param>
        public void SetData(Dictionary<string, object> data, List<StoreData> storeList)
        {
            // Index keys must be consecutive from "0", or the lookup throws KeyNotFoundException.
            for (int i = 0; i < data.Count; i++)
            {
                Dictionary<string, object> dict = data[i.ToString()].ToSimpleDictionary();
                Shop shop = new Shop();

                // Each field is optional here: a missing or null value leaves the Shop default of
                // 0, null or false.
                if (dict.ContainsKey("item_id") && dict["item_id"] != null)
                {
                    // アイテムのシーケンスID
                    shop.itemID = dict["item_id"].ToInt(0);
                }
                if (dict.ContainsKey("item_type") && dict["item_type"] != null)
                {
                    // アイテムタイプ
                    shop.itemType = dict["item_type"].ToString();
                }
                if (dict.ContainsKey("product_id") && dict["product_id"] != null)
                {
                    // 課金のプロダクトID
                    shop.productID = dict["product_id"].ToString();
                }
                if (dict.ContainsKey("name") && dict["name"] != null)
                {
                    // 商品名
                    shop.name = dict["name"].ToString();
                }
                // The two-character sequence of a backslash followed by n becomes a real newline,
                // so one line of server text can show as several lines.
                if (dict.ContainsKey("message") && dict["message"] != null)
                {
                    // 説明
                    shop.message = dict["message"].ToString().Replace("\\n", "\n");
                }

                if (dict.ContainsKey("display") && dict["display"] != null)
                {
                    // 表示制御フラグ、0:表示、1:非表示
                    shop.display = dict["display"].ToInt(0);
                }
                if (dict.ContainsKey("link_item_id") && dict["link_item_id"] != null)
                {
                    // リンク先のアイテムID
                    shop.linkItemID = dict["link_item_id"].ToString();
                }
                if (dict.ContainsKey("feathernum") && dict["feathernum"] != null)
                {
                    // 羽の加算数
                    shop.featherNum = dict["feathernum"].ToInt(0);
                }
                // Read from "freepath" into the field freepass; only the value 1 counts as true.
                if (dict.ContainsKey("freepath") && dict["freepath"] != null)
                {
                    // フリーパス
                    shop.freepass = dict["freepath"].ToInt(0) == 1;
                }
                if (dict.ContainsKey("curtaincall") && dict["curtaincall"] != null)
                {
                    // カーテンコール
                    shop.curtaincall = dict["curtaincall"].ToInt(0) == 1;
                }

                // Matching compares strings: item 12 matches a StoreData itemID of "12" but not
                // "012".
                foreach (var storeData in storeList)
                {
                    if (shop.itemID.ToString() == storeData.itemID)
                    {
                        shop.storeData = storeData;
                        break;
                    }
                }
                // The key is the integer id's text, so every entry without item_id uses key "0",
                // and the second such entry throws on Add.
                Shops.Add(shop.itemID.ToString(), shop);
            }
        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public ShopList()
        {
            Shops = new Dictionary<string, Shop>();
        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public ShopList(List<StoreData> storeList)
        {
            Shops = new Dictionary<string, Shop>();

            foreach (var data in storeList)
            {
                // The key is the raw itemID, but itemID is parsed, so "012" is stored under "012"
                // with itemID 12. A non-integer id makes int.Parse throw, and itemType is always
                // "item" on this path.
                Shops.Add(data.itemID, new Shop()
                {
                    itemID = int.Parse(data.itemID),
                    itemType = "item",
                    productID = data.productID,
                    name = data.title,
                    message = data.description,
                    display = data.display,
                    linkItemID = data.linkProductID,
                    featherNum = data.featherNum,
                    freepass = data.freepass == 1,
                    curtaincall = data.curtaincall == 1,
                });
            }
        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="requestData">APIレスポンス情報</param>
        public ShopList(MFRequestData requestData, List<StoreData> storeList)
            : base(requestData)
        {
            Shops = new Dictionary<string, Shop>();
            // Shops must exist before SetData, which adds to it.
            SetData(data, storeList);
        }
    }
}
