/*
 * Converts a present-list response into PresentData records held in PresentDatas, or creates
 * random test records. SetData reads entries keyed "0" through Count-1, converts each one with
 * ToSimpleDictionary and copies its fields. Every field except isReceived is kept as a string,
 * including the quantity. Both constructors create the list before SetData or CreateTestData
 * append to it.
 */
using System.Collections.Generic;
using System;
using UnityEngine;
using MiniJSON;
using Obnedor.UniLib;

namespace Obnedor
{
    /// <summary>
    /// PresentListレスポンスクラス
    /// </summary>
    public class PresentList : ApiDataBase
    {
        public class PresentData
        {
            /// <summary>
            /// プレゼントID
            /// </summary>
            public string presentId;
            /// <summary>
            /// アイテムID
            /// </summary>
            public string itemId;
            /// <summary>
            /// アイテムタイプ
            /// </summary>
            public string itemType;
            /// <summary>
            /// 個数
            /// </summary>
            public string quantity;
            /// <summary>
            /// 件名
            /// </summary>
            public string subject;
            /// <summary>
            /// メッセージ
            /// </summary>
            public string message;
            /// <summary>
            /// プレゼント登録日
            /// </summary>
            public string registTime;
            /// <summary>
            /// プレゼント有効期限
            /// </summary>
            public string endTime;
            /// <summary>
            /// アイテム名
            /// </summary>
            public string itemName;
            /// <summary>
            /// 受け取り済みかどうか
            /// 0未受け取り、1受け取り済み
            /// </summary>
            public int isReceived;

            /// <summary>
            /// Sets all nine string fields to empty strings; isReceived keeps whatever value it
            /// had.
            /// </summary>
            public void Init()
            {
                presentId = itemId = itemType = quantity = subject
                    = message = registTime = endTime = itemName
                    = string.Empty;
            }
        }

        // 現在のプレゼントのデータ
        public List<PresentData> PresentDatas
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
            // Index keys must be consecutive from "0", or data[i.ToString()] throws
            // KeyNotFoundException.
            for (int i = 0; i < data.Count; i++)
            {
                // Every field except is_received must be present and non-null. is_received
                // defaults to 0 (not received) when absent, and the item name comes from the key
                // "name".
                Dictionary<string, object> info = data[i.ToString()].ToSimpleDictionary();
                //presentの中身をそのままコピー
                PresentDatas.Add(new PresentData()
                {
                    presentId = info["present_id"].ToString(),
                    itemId = info["item_id"].ToString(),
                    itemType = info["item_type"].ToString(),
                    quantity = info["quantity"].ToString(),
                    subject = info["subject"].ToString(),
                    message = info["message"].ToString(),
                    registTime = info["regist_time"].ToString(),
                    endTime = info["end_time"].ToString(),
                    itemName = info["name"].ToString(),
                    isReceived = info.ContainsKey("is_received")
                        ? info["is_received"].ToInt(0)
                        : 0
                });

            }
        }

        /// <summary>
        /// テストデータを作る
        /// </summary>
        public void CreateTestData()
        {
            //ランダムで個数を決める
            int count = UnityEngine.Random.Range(1, 20);

            //テスト用の日付を作る
            //登録日
            for (int i = 0; i < count; i++)
            {
                // Creates 1 to 19 entries, since Range(1, 20) excludes 20. Each one gets its own
                // registration and end time in yyyyMMddHHmmss form, drawn independently, so the
                // end can precede the registration.
                string registTime = string.Format(
                "{0:D4}{1:D2}{2:D2}{3:D2}{4:D2}{5:D2}",
                UnityEngine.Random.Range(2000, 2015),
                UnityEngine.Random.Range(1, 12),
                UnityEngine.Random.Range(1, 28),
                UnityEngine.Random.Range(0, 23),
                UnityEngine.Random.Range(0, 59),
                UnityEngine.Random.Range(0, 59)
                );
                //終了日時
                string endTime = string.Format(
                    "{0:D4}{1:D2}{2:D2}{3:D2}{4:D2}{5:D2}",
                    UnityEngine.Random.Range(2000, 2015),
                    UnityEngine.Random.Range(1, 12),
                    UnityEngine.Random.Range(1, 28),
                    UnityEngine.Random.Range(0, 23),
                    UnityEngine.Random.Range(0, 59),
                    UnityEngine.Random.Range(0, 59)
                    );

                // quantity is stored as a string from "1" to "9" to match the server format.
                // isReceived is 0 when Random.value is below 0.5 and 1 otherwise.
                PresentDatas.Add(new PresentData()
                {
                    presentId = i.ToString(),//無理やり
                    itemId = "100",
                    itemType = "item",
                    quantity = UnityEngine.Random.Range(1, 10).ToString(),
                    subject = "subject",
                    message = "message",
                    registTime = registTime,
                    endTime = endTime,
                    itemName = "緋色の羽テスト",
                    isReceived = UnityEngine.Random.value<0.5f?0:1
                });
            }
        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public PresentList()
        {
            PresentDatas = new List<PresentData>();
        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="requestData">APIレスポンス情報</param>
        public PresentList(MFRequestData requestData)
            : base(requestData)
            {
                // Created before SetData, which appends to it.
                PresentDatas = new List<PresentData>();
                SetData(data);
            }
    }
}
