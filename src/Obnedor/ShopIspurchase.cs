/*
 * Holds the single is_purchase result of a purchase-check response. The response constructor
 * passes the inherited data to SetData, which converts the value with ToBool. When the key is
 * missing, IsPurchase stays false.
 */
using System.Collections.Generic;
using UnityEngine;
using MiniJSON;
using Obnedor.UniLib;

namespace Obnedor
{
    /// <summary>
    /// ShopIspurchaseレスポンスクラス
    /// </summary>
    public class ShopIspurchase : ApiDataBase
    {
        /// <summary>
        /// 購入済みのアイテムではなかったらtrue
        /// </summary>
        public bool IsPurchase
        {
            get;
            private set;
        }

        /// <summary>
        /// 取得したデータをもとに情報をセットする
        /// </summary>
        /// <param name="data"></param>
        public void SetData(Dictionary<string, object> data)
        {
            if (data.ContainsKey("is_purchase"))
            {
                IsPurchase = data["is_purchase"].ToBool();
            }
        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public ShopIspurchase()
        {
        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="requestData">APIレスポンス情報</param>
        public ShopIspurchase(MFRequestData requestData)
            : base(requestData)
        {
            SetData(data);
        }
    }
}
