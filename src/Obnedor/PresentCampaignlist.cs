/*
 * Turns a campaign-list response into a list of Campaign records, or fills that list with random
 * records for testing. The response dictionary is read as entries keyed "0", "1" and so on up to
 * its count. Each entry is converted with ToSimpleDictionary and copied field by field. Both
 * constructors create Campaigns first, because SetData and CreateTestData only append to it.
 * Nothing in this class sets the Image texture.
 */
using System.Collections.Generic;
using System;
using UnityEngine;
using MiniJSON;
using Obnedor.UniLib;

namespace Obnedor
{
    /// <summary>
    /// PresentCampaignlistレスポンスクラス
    /// </summary>
    public class PresentCampaignlist : ApiDataBase
    {
        /// <summary>
        /// One campaign row. Every field except enableFlg and Image holds the server's string
        /// unchanged, including the three time fields.
        /// </summary>
        public class Campaign
        {
            /// <summary>
            /// キャンペーンID
            /// </summary>
            public string campaignId;

            /// <summary>
            /// キャンペーン名
            /// </summary>
            public string campaignName;

            /// <summary>
            /// キャンペーン画像のURL
            /// </summary>
            public string campaignImage;

            /// <summary>
            /// 有効フラグ(0:無効)
            /// </summary>
            public int enableFlg;

            /// <summary>
            /// キャンペーン登録日
            /// </summary>
            public string registTime;

            /// <summary>
            /// 適用開始日時
            /// </summary>
            public string startTime;

            /// <summary>
            /// 適用終了日時
            /// </summary>
            public string endTime;

            /// <summary>
            /// image
            /// </summary>
            public Texture2D Image { get; set; }
        }

        public List<Campaign> Campaigns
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
            // Keys must be the consecutive strings "0" through Count-1. A gap, such as keys "0"
            // and "2", makes data["1"] throw KeyNotFoundException.
            for (int i = 0; i < data.Count; i++)
            {
                Dictionary<string, object> info = data[i.ToString()].ToSimpleDictionary();

                // Every listed field must be present and non-null, or the indexer or ToString
                // throws. enable_flg goes through ToInt with 0 as its second argument.
                Campaigns.Add(new Campaign()
                {
                    campaignId = info["campaign_id"].ToString(),
                    campaignName = info["campaign_name"].ToString(),
                    campaignImage = info["campaign_image"].ToString(),
                    enableFlg = info["enable_flg"].ToInt(0),
                    registTime = info["regist_time"].ToString(),
                    startTime = info["start_time"].ToString(),
                    endTime = info["end_time"].ToString(),
                });
            }
        }

        /// <summary>
        /// Test helper that appends 5 to 29 campaigns, since integer Random.Range excludes its
        /// upper bound. All of them share one set of random times.
        /// </summary>
        public void CreateTestData()
        {
            //ランダムでキャンペーン数を決める
            int count = UnityEngine.Random.Range(5, 30);

            //テスト用の日付を作る
            //登録日
            string registTime = string.Format(
                "{0:D4}{1:D2}{2:D2}{3:D2}{4:D2}{5:D2}",
                UnityEngine.Random.Range(2000, 2015),
                UnityEngine.Random.Range(1, 12),
                UnityEngine.Random.Range(1, 28),
                UnityEngine.Random.Range(0, 23),
                UnityEngine.Random.Range(0, 59),
                UnityEngine.Random.Range(0, 59)
                );
            //開始日時
            string startTime = string.Format(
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


            // Entries are appended, so calling this after SetData, or twice, keeps the earlier
            // campaigns.
            for (int i = 0; i < count; i++)
            {
                Campaigns.Add(new Campaign()
                {
                    campaignId = i.ToString(),
                    campaignName = "name" + i,
                    campaignImage = string.Empty,
                    enableFlg = 1,
                    registTime = registTime,
                    startTime = startTime,
                    endTime = endTime,
                });
            }
        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public PresentCampaignlist()
        {
            Campaigns = new List<Campaign>();
        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="requestData">APIレスポンス情報</param>
        public PresentCampaignlist(MFRequestData requestData)
            : base(requestData)
            {
                // Created before SetData, which only appends and would throw on a null list.
                Campaigns = new List<Campaign>();
                SetData(data);
            }
    }
}
