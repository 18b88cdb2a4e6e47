/*
 * Parses a status response dictionary into read-only properties: membership, feather counts, pass
 * and curtain-call switches, invitation data, restore data, daily grant, last charge time,
 * recommendation settings, new present count and a column flag array. The response constructor
 * passes the inherited data dictionary to SetData, while the parameterless constructor leaves
 * every property at its default. SetData changes only the properties whose key is present, so a
 * later call with a partial dictionary updates just that subset.
 */
using System.Collections.Generic;
using UnityEngine;
using MiniJSON;
using Obnedor.UniLib;

namespace Obnedor
{
    /// <summary>
    /// MainStatusレスポンスクラス
    /// </summary>
    public class MainStatus : ApiDataBase
    {
        /// <summary>
        /// メンバーがあるか (0 或いは 1）
        /// </summary>
        public int Member
        {
            get;
            private set;
        }

        /// <summary>
        /// ポケット内の羽数
        /// </summary>
        public int Pocket
        {
            get;
            private set;
        }

        /// <summary>
        /// 備蓄の羽数
        /// </summary>
        public int Stock
        {
            get;
            private set;
        }

        /// <summary>
        /// フリーパスがあるか
        /// </summary>
        public bool Freepath
        {
            get;
            private set;
        }

        /// <summary>
        /// カーテンコール
        /// </summary>
        public bool Curtaincall
        {
            get;
            private set;
        }

        /// <summary>
        /// インビテーションコード
        /// </summary>
        public string InviteCode
        {
            get;
            private set;
        }

        /// <summary>
        /// 自分が招いた人数
        /// </summary>
        public int InvitedCount
        {
            get;
            private set;
        }

        /// <summary>
        /// リストアしたデータ
        /// </summary>
        public string RestoreSavedata
        {
            get;
            private set;
        }

        /// <summary>
        /// 一日一回羽付与をもらえるか
        /// </summary>
        public bool GainDailyPocket
        {
            get;
            private set;
        }

        /// <summary>
        /// 最後にチャージした日時を UnixTimesTemp で格納したもの (ただし日本時間、暗号化されてない)
        /// </summary>
        public string LastChargeTime
        {
            get;
            private set;
        }

        /// <summary>
        /// おすすめの草ねを表示する数
        /// </summary>
        public int KusanoneCount
        {
            get;
            private set;
        }

        /// <summary>
        /// おすすめの草ねを表示するランキング
        /// </summary>
        public int KusanoneRank
        {
            get;
            private set;
        }

        /// <summary>
        /// おすすめの草ねを表示するランキング名
        /// </summary>
        public string KusanoneRankname
        {
            get;
            private set;
        }

        /// <summary>
        /// 新規配布のプレゼントの数
        /// </summary>
        public int NewPresentCount
        {
            get;
            private set;
        }

        /// <summary>
        /// クリアコングラチュレーションの旗
        /// </summary>
        public string[] CColumn2Flags
        {
            get;
            // Stays null until a response whose column_data parses to a JSON object has been
            // applied.
            private set;
        }

        /// <summary>
        /// 取得したデータをもとに情報をセットする
        /// </summary>
        /// <param name="data"></param>
        public void SetData(Dictionary<string, object> data)
        {
            // Each block is independent: a missing key leaves its property unchanged. Numbers go
            // through ObnedorTools.ToInt with 0 as its second argument.
            if (data.ContainsKey("member"))
            {
                // メンバーがあるか (0 或いは 1）
                Member = ObnedorTools.ToInt(data["member"], 0);
            }
            if (data.ContainsKey("pocket"))
            {
                // ポケット内の羽数
                Pocket = ObnedorTools.ToInt(data["pocket"], 0);
            }
            if (data.ContainsKey("stock"))
            {
                // 備蓄の羽数
                Stock = ObnedorTools.ToInt(data["stock"], 0);
            }
            // Flags are true only when the parsed value is exactly 1; 0, 2 or any other integer
            // gives false.
            if (data.ContainsKey("freepath"))
            {
                // フリーパスがあるか
                Freepath = ObnedorTools.ToInt(data["freepath"], 0) == 1;
            }
            if (data.ContainsKey("curtaincall"))
            {
                // カーテンコール
                Curtaincall = ObnedorTools.ToInt(data["curtaincall"], 0) == 1;
            }
            // A null value here throws on ToString, unlike restore_savedata below, which checks
            // for null first.
            if (data.ContainsKey("invite_code"))
            {
                // インビテーションコード
                InviteCode = data["invite_code"].ToString();
            }
            // The invited count is read from the key "invited_code", not "invited_count".
            if (data.ContainsKey("invited_code"))
            {
                // 自分が招いた人数
                InvitedCount = ObnedorTools.ToInt(data["invited_code"], 0);
            }
            // A null value leaves RestoreSavedata at its previous value, which is null on a fresh
            // object.
            if (data.ContainsKey("restore_savedata") && data["restore_savedata"] != null)
            {
                // リストアしたデータ
                RestoreSavedata = data["restore_savedata"].ToString();
            }
            if (data.ContainsKey("gain_daily_pocket"))
            {
                // 一日一回羽付与をもらえるか
                GainDailyPocket = ObnedorTools.ToInt(data["gain_daily_pocket"], 0) == 1;
            }
            // Kept as the server's string; it is not converted to a number or a date here.
            if (data.ContainsKey("last_charge_time"))
            {
                // 最後にチャージした日時を UnixTimesTemp で格納したもの (ただし日本時間、暗号化されてない)
                LastChargeTime = data["last_charge_time"].ToString();
            }
            if (data.ContainsKey("kusanone_count"))
            {
                // おすすめの草ねを表示する数
                KusanoneCount = ObnedorTools.ToInt(data["kusanone_count"], 0);
            }
            if (data.ContainsKey("kusanone_rank"))
            {
                // おすすめの草ねを表示するランキング
                KusanoneRank = ObnedorTools.ToInt(data["kusanone_rank"], 0);
            }
            if (data.ContainsKey("kusanone_rankname"))
            {
                // おすすめの草ねを表示するランキング名
                KusanoneRankname = data["kusanone_rankname"].ToString();
            }
            if (data.ContainsKey("new_present_count"))
            {
                // 新規配布のプレゼントの数
                NewPresentCount = ObnedorTools.ToInt(data["new_present_count"], 0);
            }

            if (data.ContainsKey("column_data"))
            {
                // column_data carries a JSON text that is parsed a second time with MiniJSON. If
                // the parse does not give a JSON object, columnFlags is null and CColumn2Flags
                // keeps its previous value.
                Dictionary<string, object> columnFlags = Json.Deserialize(data["column_data"] as string) as Dictionary<string, object>;
                if (columnFlags != null)
                {
                    // The array length is the entry count, but slots are filled by the names
                    // clm_1, clm_2 and so on. For entries clm_1, clm_2 and clm_5, the array has 3
                    // slots, slot 2 stays null and clm_5 is never read.
                    CColumn2Flags = new string[columnFlags.Count];
                    for (int i = 0; i < CColumn2Flags.Length; i++)
                    {
                        string columnKey = string.Format("clm_{0}", i + 1);
                        if (columnFlags.ContainsKey(columnKey))
                        {
                            if (columnFlags[columnKey] == null)
                            {
                                // A JSON null gives the same result as a missing key: the slot
                                // stays null.
                                CColumn2Flags[i] = null;
                            }
                            else
                            {
                                CColumn2Flags[i] = columnFlags[columnKey].ToString();
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public MainStatus()
        {
        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="requestData">APIレスポンス情報</param>
        public MainStatus(MFRequestData requestData)
            : base(requestData)
        {
            // data is the inherited ApiDataBase member; the base constructor has already run with
            // requestData when this line executes.
            SetData(data);
        }
    }
}
