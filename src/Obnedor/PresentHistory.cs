/*
 * Reads a present-history response into a list of History records, or generates random ones for
 * tests. SetData walks entries keyed "0" through Count-1 and converts each one with
 * ToSimpleDictionary. Both constructors create Historys before anything appends to it.
 */
using System.Collections.Generic;
using System;
using UnityEngine;
using MiniJSON;
using Obnedor.UniLib;

namespace Obnedor
{
    /// <summary>
    /// PresentHistoryレスポンスクラス
    /// </summary>
    public class PresentHistory : ApiDataBase
    {
        /// <summary>
        /// One history row: id and quantity are integers, while date, message, itemType and itemId
        /// keep the server's strings.
        /// </summary>
        public class History
        {
            /// <summary>
            /// 履歴ID
            /// </summary>
            public int id;

            /// <summary>
            /// プレゼントしたときのdate
            /// サーバに登録時にサーバが登録する日時
            /// </summary>
            public string date;

            /// <summary>
            /// プレゼントしたときの任意メッセージ
            /// </summary>
            public string message;

            /// <summary>
            /// プレゼントしたときのアイテムタイプ
            /// </summary>
            public string itemType;

            /// <summary>
            /// プレゼントしたときのアイテムのID
            /// </summary>
            public string itemId;

            /// <summary>
            /// プレゼントしたときの個数
            /// </summary>
            public int quantity;
        }

        public List<History> Historys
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
            // The keys must run "0", "1" and so on without gaps; a missing index throws
            // KeyNotFoundException.
            for (int i = 0; i < data.Count; i++)
            {
                Dictionary<string, object> info = data[i.ToString()].ToSimpleDictionary();

                // id and quantity go through ToInt with 0 as its second argument. The other four
                // fields must be present and non-null, or the read throws.
                Historys.Add(new History()
                {
                    id = info["id"].ToInt(0),
                    date = info["date"].ToString(),
                    message = info["message"].ToString(),
                    itemType = info["item_type"].ToString(),
                    itemId = info["item_id"].ToString(),
                    quantity = info["quantity"].ToInt(0),
                });
            }
        }

        public void CreateTestData()
        {

            //ランダムで履歴数を決める
            //0でもいい
            int count = UnityEngine.Random.Range(0, 100);

            //テスト用の日付を作る
            //登録日
        
            for (int i = 0; i < count; i++)
            {
                // Each entry gets its own random yyyyMMddHHmmss date (year 2000–2014, month 1–11,
                // day 1–27). Range(0, 100) above allows 0 to 99 entries, so the loop may add
                // nothing.
                string date = string.Format(
                    "{0:D4}{1:D2}{2:D2}{3:D2}{4:D2}{5:D2}",
                    UnityEngine.Random.Range(2000, 2015),
                    UnityEngine.Random.Range(1, 12),
                    UnityEngine.Random.Range(1, 28),
                    UnityEngine.Random.Range(0, 23),
                    UnityEngine.Random.Range(0, 59),
                    UnityEngine.Random.Range(0, 59)
                    );

                // ids follow the loop index from 0, and quantity is 1 to 9.
                Historys.Add(new History()
                {
                    id = i,
                    date = date,
                    message = "message",
                    itemType = "item",
                    itemId = "100",
                    quantity = UnityEngine.Random.Range(1, 10),
                });
            }
        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public PresentHistory()
        {
            Historys = new List<History>();
        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="requestData">APIレスポンス情報</param>
        public PresentHistory(MFRequestData requestData)
            : base(requestData)
        {
            // Created before SetData, which appends to it.
            Historys = new List<History>();
            SetData(data);
        }
    }
}
