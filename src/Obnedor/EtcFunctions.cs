/*
 * Collects general helpers: NGUI position tweens run as coroutines, a trimmer for save-slot text,
 * and MiniJSON wrappers that retry failed calls. Each wrapper makes up to five attempts and
 * returns "" or null once all of them fail. OpenWebPage holds fixed page addresses and opens them
 * through Application.OpenURL; some of its methods first format localized text or a code into the
 * address.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using MiniJSON;
using UnityEngine;

namespace Obnedor {
	
	public static class EtcFunctions {
	
		public static IEnumerator ObjectIn(GameObject Root)
		{
			// Slides the object to x = -20 over 0.3 seconds, then settles it at x = 0 over 0.1
			// seconds. A caller that yields on this coroutine waits about 0.4 seconds in total.
			TweenPosition tp1 = TweenPosition.Begin(Root, 0.3f, new Vector3(-20f, 0f, 0f));
			tp1.method = UITweener.Method.EaseOut;
			
			yield return new WaitForSeconds(0.3f);
			
			TweenPosition tp2 = TweenPosition.Begin(Root, 0.1f, new Vector3(0f, 0f, 0f));
			tp2.method = UITweener.Method.EaseIn;

			yield return new WaitForSeconds(0.1f);
		}
		
		
		
		
		public static IEnumerator ObjectOut(GameObject Root)
		{
			// Pulls the object to x = -20 over 0.1 seconds, then starts a 0.3-second slide to x =
			// 720. The coroutine ends as soon as that slide starts, without waiting for it to
			// finish.
			TweenPosition tp2 = TweenPosition.Begin(Root, 0.1f, new Vector3(-20f, 0f, 0f));
			tp2.method = UITweener.Method.EaseIn;

			yield return new WaitForSeconds(0.1f);

			
			TweenPosition tp1 = TweenPosition.Begin(Root, 0.3f, new Vector3(720f, 0f, 0f));
			tp1.method = UITweener.Method.EaseOut;
		}
	
		
		
		
		
		
		public static string CutSaveDataText(string mess)
		{	
			
			// Text starting with "Check" or "Selection" is returned untouched, newlines included.
			// The input must not be null.
			if(mess.IndexOf("Check") == 0)
				return mess;

			if(mess.IndexOf("Selection") == 0)
				return mess;
			
			mess = mess.Replace ("\n", string.Empty);
			// After newlines are removed, text longer than 17 characters is cut to 16 characters
			// plus an ellipsis. An 18-character string therefore becomes 17 characters, and a
			// 17-character string stays as it is.
			if (mess.Length > 17)
			{
				return mess.Substring(0, 16) + "…";
			}
			
			return mess;
		}
		
		
	        public static string JSON_serializeD(Dictionary<string, object> dic)
	        {
	            string str = "";
	            // The times counter drops only on failure, so the loop ends at the first success
	            // or after five failed attempts.
	            int times = 5;
	            while( times>0 ){
	                bool	succeed = true;
	                try{
	                    str = MiniJSON.Json.Serialize( dic );
	                }catch(System.Exception) {
	                    // 失敗だったらループ回る。
	                    // 失敗するのは一時的にデータの着脱が行われている時なので、
	                    // 少し待てば正常に通るようになる
	                    times--;
	                    succeed = false;
	                }
	                if( succeed ){
	                    return str;	// 成功だったら終わり
	                }
	            }
	            // Callers treat the empty result as a failure; CreateQueueParam and
	            // CreateSaveDataParam throw on it.
	            DeviceConsole.Log("JSON_Serialize : Parse Failed");
	            // 何度やっても失敗したら空文字列を返す
	            return "";
	        }
	        public static string JSON_serializeL(List<Dictionary<string, object>> dic)
	        {
	            string str = "";
	            // Same retry pattern as JSON_serializeD, but for a list of dictionaries.
	            int times = 5;
	            while( times>0 ){
	                bool	succeed = true;
	                try{
	                    str = MiniJSON.Json.Serialize( dic );
	                }catch(System.Exception) {
	                    // 失敗だったらループ回る。
	                    // 失敗するのは一時的にデータの着脱が行われている時なので、
	                    // 少し待てば正常に通るようになる
	                    times--;
	                    succeed = false;
	                }
	                if( succeed ){
	                    return str;	// 成功だったら終わり
	                }
	            }
	            DeviceConsole.Log("JSON_Serialize : Parse Failed");
	            // 何度やっても失敗したら空文字列を返す
	            return "";
	        }

	        public static Dictionary<string, object> JSON_DeserializeD(string str)
	        {
	            Dictionary<string, object> dic = null;
	            int times = 5;
	            while( times>0 ){
	                bool	succeed = true;
	                try{
	                    // Valid JSON that is not an object yields null through the 'as' cast. That
	                    // counts as a success, so it is returned at once without a retry.
	                    dic = MiniJSON.Json.Deserialize( str ) as Dictionary<string, object>;
	                }catch(System.Exception) {
	                    // 失敗だったらループ回る。
	                    // 失敗するのは一時的にデータの着脱が行われている時なので、
	                    // 少し待てば正常に通るようになる
	                    times--;
	                    succeed = false;
	                }
	                if( succeed ){
	                    return dic;	// 成功だったら終わり
	                }
	            }
	            DeviceConsole.Log("JSON_Deserialize : Parse Failed");
	            // 何度やっても失敗したらnullを返す
	            return null;
	        }

	        public static List<Dictionary<string, object>> JSON_DeserializeL(string str)
	        {
	            List<Dictionary<string, object>> dic = null;
	            int times = 5;
	            while( times>0 ){
	                bool	succeed = true;
	                try{
	                    // 配列の要素は object で返るので辞書に変換する
	                    var list = MiniJSON.Json.Deserialize( str ) as List<object>;
	                    // Input that is not an array yields null, and array elements that are not
	                    // objects become null entries in the list.
	                    dic = list == null ? null : list.ConvertAll( o => o as Dictionary<string, object> );
	                }catch(System.Exception) {
	                    // 失敗だったらループ回る。
	                    // 失敗するのは一時的にデータの着脱が行われている時なので、
	                    // 少し待てば正常に通るようになる
	                    times--;
	                    succeed = false;
	                }
	                if( succeed ){
	                    return dic;	// 成功だったら終わり
	                }
	            }
	            DeviceConsole.Log("JSON_Deserialize : Parse Failed");
	            // 何度やっても失敗したらnullを返す
	            return null;
	        }
		
	}
	
    /// <summary>
    /// Every public method opens one fixed page address, or a text or code formatted into one,
    /// through Application.OpenURL.
    /// </summary>
    public sealed class OpenWebPage
    {
        // タイトル
        private const string                                        URL_OFFICIAL_SITE =
                "http://portal.example/contents/game/alicehd/index.php";
        // お問い合わせ
        private const string                                        URL_INQUIRY =
                "http://portal.example/info/support/AliceHDTrouble.php?support_usercode={0}";
        // 公式サイト > ゲームについて
        private const string                                        URL_USERGUIDE =
                "http://www.official-site.example/alicehd/userguide/top.php";
        //公式サイト > 草女子
        private const string                                        URL_USERGUIDE_KUSANONE =
                "http://www.official-site.example/alicehd/userguide/kusanone.php";
        // セーブ・ロードについて
        private const string                                        URL_OFFICIAL_SITE_SAVELOAD = 
                "http://www.official-site.example/alicehd/userguide/saveslot.php";
        // アプリダウンロード
        private const string                                        URL_APP_DL = 
                "http://portal.example/contents/game/alicehd/index.php";
        // アプリダウンロードJUMP
        private const string                                        URL_APP_DL_JUMP =
                "http://www.official-site.example/alicehd/store.php";
        // アプリレビュー
        private const string                                        URL_APP_REVIEW =
                "http://www.official-site.example/alicehd/review.php";
        // アプリ一覧
        private const string                                        URL_APPLI_LIST =
                "http://www.official-site.example/alicehd/contents.php";
        // 利用規約
        private const string                                        URL_AGREEMENT =
                "http://www.official-site.example/alicehd/userguide/laws.php";
		// カーテンコール
		private const string										URL_CURTAINCALL =
			"http://www.official-site.example/alicehd/userguide/curtaincall.php";
		// 壁紙
		private const string										URL_WALLPAPER =
			"http://www.official-site.example/alicehd/gallery";


        /// <summary>
        /// 公式サイト
        /// </summary>
        public static void OfficialSite()
        {
            Application.OpenURL(URL_OFFICIAL_SITE);
        }

        /// <summary>
        /// セーブ・ロードについて
        /// </summary>
        public static void SaveloadSite()
        {
            Application.OpenURL(URL_OFFICIAL_SITE_SAVELOAD);
        }

        /// <summary>
        /// アプリ一覧
        /// </summary>
        public static void AppliList()
        {
            Application.OpenURL(URL_APPLI_LIST);
        }

        /// <summary>
        /// 引き継ぎ通信 失敗時LINE上に文字列セットして起動
        /// </summary>
        /// <param name="text">Text.</param>
        public static void Line(string text = "")
        {
            // An empty text falls back to the localization key "sns_message". The localized
            // template then receives the official site address at {0}.
            if (string.IsNullOrEmpty(text)){
                text = "sns_message";
            }
            string str = string.Format(Localization.Get(text), URL_OFFICIAL_SITE);
            string snsString = "line://msg/text/" + WWW.EscapeURL(str);
            Application.OpenURL(snsString);
        }

        /// <summary>
        /// 引き継ぎ通信 失敗時twitter上に文字列セットして起動
        /// </summary>
        /// <param name="text">Text.</param>
        public static void Twitter(string text = "")
        {
            if (string.IsNullOrEmpty(text)){
                text = "sns_message";
            }
            string str = string.Format(Localization.Get(text), URL_OFFICIAL_SITE);
            // Opens the tweet intent page with the escaped message prefilled as the text.
            string snsString = "https://twitter.com/intent/tweet?source=webclient&text=" + WWW.EscapeURL(str);
            Application.OpenURL(snsString);
        }

        /// <summary>
        /// ヘルプ用UserCodeを埋め込んでURLを開く
        /// </summary>
        /// <param name="inquirycode">Inquirycode.</param>
        public static void Help(string inquirycode)
        {
            // The inquiry code fills the {0} slot of the inquiry address as given.
            string url = string.Format(URL_INQUIRY, inquirycode);
            Application.OpenURL(url);
        }

        /// <summary>
        /// アプリのダウンロードURLを開く
        /// </summary>
        public static void UpdateApp()
        {
            Application.OpenURL(URL_APP_DL_JUMP);
        }

        /// <summary>
        /// レビューページ
        /// </summary>
        public static void ReviewPage()
        {
            Application.OpenURL(URL_APP_REVIEW);
        }

        /// <summary>
        /// プレミアム壁紙取得
        /// </summary>
        public static void PremiumPicture(int rank)
        {
        }

        /// <summary>
        /// ゲームについて
        /// </summary>
        public static void UserGuide()
        {
            Application.OpenURL(URL_USERGUIDE);
        }

        /// <summary>
        /// 公式サイト > 草女子
        /// </summary>
        public static void UserGuideKusanone()
        {
            Application.OpenURL(URL_USERGUIDE_KUSANONE);
        }

        /// <summary>
        /// 利用規約ページ
        /// </summary>
        public static void Agreement()
        {
            Application.OpenURL(URL_AGREEMENT);
        }

		/// <summary>
		/// カーテンコールページ
		/// </summary>
		public static void Curtaincall()
		{
			Application.OpenURL(URL_CURTAINCALL);
		}

		public static void WallPaperDL(string url)
		{
			// The argument is joined to the wallpaper base address with a slash.
			Application.OpenURL(string.Format("{0}/{1}", URL_WALLPAPER, url));
		}
    }
}
