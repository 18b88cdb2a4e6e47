using System.Collections.Generic;
using UnityEngine;
using MiniJSON;
using Obnedor.UniLib;

namespace Obnedor
{
    /// <summary>
    /// UserInquirycodeレスポンスクラス
    /// </summary>
    public class UserInquirycode : ApiDataBase
    {
        /// <summary>
        /// 問い合わせ番号
        /// </summary>
        public string Code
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
            // 問い合わせ番号
            Code = data["inquirycode"].ToString();
        }


        /// <summary>
        /// コンストラクタ
        /// </summary>
        public UserInquirycode()
        {
        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="requestData">APIレスポンス情報</param>
        public UserInquirycode(MFRequestData requestData)
            : base(requestData)
        {
            // SetData reads "inquirycode" without a key check. A response without that key throws
            // KeyNotFoundException here, and a null value throws NullReferenceException.
            SetData(data);
        }
    }
}
