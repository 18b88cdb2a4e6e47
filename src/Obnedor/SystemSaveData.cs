/*
 * Holds device-wide settings and account state, and maps them to and from a save dictionary. This
 * covers user and invite data, sound and vibration switches, the feather popup state, the handover
 * lock and code, font and language settings, kusanone rank tables, and two 13-slot column flag
 * arrays. initParameters fills the defaults, taking the vibration default from CommonManager and
 * pushing the language to Localization. setDictionaryObjects then overwrites only the fields whose
 * keys are present. Nested tables and arrays are stored as MiniJSON strings and parsed back on
 * load. Most setters save through the data manager, several only when the value changes; the rank
 * popup methods never save.
 */
using MiniJSON;
using Obnedor;
using Obnedor.UniLib;
using UnityEngine;
using System;
using System.Collections.Generic;

namespace Obnedor
{
	public class SystemSaveData : SaveDataBase
	{
		public int UserID { get; set; }

		// 招待コード　
		public string InviteCode { get; set; }

		// サウンド
		public bool Sound { get; private set;}

		// バイブレーション
		public bool Vibrate { get; private set;}

		// 自動での羽毛の使用
		public bool AutoUseFeather { get; private set;}

		/// <summary>
		/// デイリー羽毛獲得をしたかの確認フラグ.
		/// </summary>
		/// <value><c>true</c> if should show gain feather popup; otherwise, <c>false</c>.</value>
		public bool ShowGainFeatherPopup { get; private set;}

		// 引き継ぎロックされているかどうか
		// (※「はじめから」を初回以外に押して、セーブデータを消すと、2週目以降プレイでも最初からになってしまう対応
		// 　　ロック解除を「はじめから」のときに強制OFFにする)
		public bool HandoverLock { get; private set;}

		// 引き継ぎコード
		public string HandoverCode { get; private set;}


		/// <summary>
		/// Changed by loading, or by SetGainDailyFeatherFlag when it is given a non-empty date.
		/// </summary>
		public string GainFeatherDate { get; private set; }

		public int InvitedCount { get; set; }

		public bool InviteeFlag { get; set; }	// 招待された

		//	わかりやすさのためにアクセス可能なように。
		public string[] CColumn2Flags { get; set; }

		public string[] CColumn2ReadFlags {get; set;}

		public bool IsContinueGame { get; set; }

		public int KusanoneRank {get; set;}

		public int KusanoneCount {get; set;}


		public string KusanoneRankName { get; set; }

		/// <summary>
		/// Maps a rank number, as a string key, to a dictionary with rank_name and min.
		/// initParameters fills ranks 0 through 6, with min rising from 0 to 60 in steps of 10.
		/// </summary>
		public Dictionary<string, object> KusanoneRankDataList;
		/// <summary>
		/// Maps a rank number, as a string key, to "1" or "0" for whether that rank's popup was
		/// shown.
		/// </summary>
		public Dictionary<string, object> ShowedKusanonePopup;

		public bool isDebugKusanoneLimitOff { set; get; }

		/// <summary>
		/// 一度でもクサノネの充電で満杯になったことがあるか
		/// </summary>
		/// <value>The time of last charge.</value>
		public string LastChargeTime { get; set; }

		public int FontNumOfLine { get; private set; }
		public float FontInterval { get; private set; }
		public string Language { get; private set; }

		/// <summary>
		/// A public field rather than a property, but it is saved and loaded like the others.
		/// </summary>
		public bool IsPlatformHandoverChecked;


		public SystemSaveData ()
		{
			
		}
		
		public override void initParameters ()
		{
			UserID = 0;
			InviteCode = string.Empty;
			Sound = true;
			// The default vibration setting comes from CommonManager rather than being fixed here.
			Vibrate = CommonManager.GetInstance().isUseVibrate;
			AutoUseFeather = false;

			ShowGainFeatherPopup = false;
			GainFeatherDate = string.Empty;
			HandoverLock = false;
			HandoverCode = string.Empty;

			InvitedCount = 0;

			KusanoneCount = 0;
			KusanoneRank = 0;
			KusanoneRankName = string.Empty;
			LastChargeTime = string.Empty;

			FontNumOfLine = 18;
			FontInterval = 0.04f;
			// Stores the enum name as a string. Localization is updated here, on load and in
			// SetLanguage, so it follows the saved setting.
			Language = SystemLanguage.Japanese.ToString();

			Localization.language = Language;

			this.KusanoneRankDataList = new Dictionary<string, object>();
			this.KusanoneRankDataList.Add("0", new Dictionary<string, object>(){{"rank_name","とおりすがり"},{"min", 0}});
			this.KusanoneRankDataList.Add("1", new Dictionary<string, object>(){{"rank_name","かくれファン"},{"min", 10}});
			this.KusanoneRankDataList.Add("2", new Dictionary<string, object>(){{"rank_name","なかなかのファン"},{"min", 20}});
			this.KusanoneRankDataList.Add("3", new Dictionary<string, object>(){{"rank_name","はなはだファン"},{"min", 30}});
			this.KusanoneRankDataList.Add("4", new Dictionary<string, object>(){{"rank_name","じょうれんさん"},{"min", 40}});
			this.KusanoneRankDataList.Add("5", new Dictionary<string, object>(){{"rank_name","ナイトメニア"},{"min", 50}});
			this.KusanoneRankDataList.Add("6", new Dictionary<string, object>(){{"rank_name","ナイトメニア"},{"min", 60}});

			this.ShowedKusanonePopup = new Dictionary<string, object>();

			isDebugKusanoneLimitOff = false;

			// Both column arrays have 13 slots. isCCall2ReadCheck looks for slots whose flag is
			// "1" and whose read flag is "0".
			CColumn2Flags = new string[13];
			for (int i = 0; i < CColumn2Flags.Length; i++) {
				CColumn2Flags[i] = "近日公開予定";
			}
			CColumn2ReadFlags = new string[13];
			for (int i = 0; i < CColumn2ReadFlags.Length; i++) {
				CColumn2ReadFlags[i] = "0";
			}

			this.IsPlatformHandoverChecked = false;
		}
		
		public override Dictionary<string, object> getDictionaryObjects ()
		{
			Dictionary<string, object> dic = new Dictionary<string, object>();
			
			dic["UserID"] = UserID;
			dic["Sound"] = Sound;
			dic["Vibrate"] = Vibrate;
			dic["AutoUseFeather"] = AutoUseFeather;

			dic["InviteCode"] = InviteCode;

			dic["ShowGainFeatherPopup"] = ShowGainFeatherPopup;
			dic["GainFeatherDate"] = GainFeatherDate;

			dic["InviteeFlag"] = InviteeFlag;

			dic ["HandoverLock"] = HandoverLock;
			dic ["HandoverCode"] = HandoverCode;

			dic ["InvitedCount"] = InvitedCount;

			dic ["IsContinueGame"] = IsContinueGame;
			
			dic ["KusanoneCount"] = KusanoneCount;
			dic ["KusanoneRank"] = KusanoneRank;
			dic ["KusanoneRankName"] = KusanoneRankName;
			dic ["LastChargeTime"] = LastChargeTime;

			dic ["FontNumOfLine"] = FontNumOfLine;
			dic ["FontInterval"] = FontInterval;
			dic ["Language"] = Language;

			// The nested dictionaries and arrays are saved as JSON text, so these keys hold
			// strings in the outer dictionary.
			dic ["KusanoneRankDataList"] = MiniJSON.Json.Serialize(KusanoneRankDataList);
			dic ["ShowedKusanonePopup"] = MiniJSON.Json.Serialize(ShowedKusanonePopup);

			dic ["isDebugKusanoneLimitOff"] = isDebugKusanoneLimitOff;


			dic["CColumn2Flags"] = MiniJSON.Json.Serialize(CColumn2Flags);
			dic["CColumn2ReadFlags"] = MiniJSON.Json.Serialize(CColumn2ReadFlags);

			dic["IsPlatformHandoverChecked"] = IsPlatformHandoverChecked;

			return dic;
		}
		
		public override void setDictionaryObjects (Dictionary<string, object> dic)
		{
			if (dic.ContainsKey ("UserID")) {
				UserID = ObnedorTools.ToInt(dic["UserID"],0);
			}

			if (dic.ContainsKey("InviteCode")) {
				// The as cast gives null when the stored value is not a string, unlike the
				// ToString call used for KusanoneRankName.
				InviteCode = dic["InviteCode"] as string;
			}

			if (dic.ContainsKey ("Sound")) {
				Sound = ObnedorTools.ToBool (dic["Sound"]);
			}
			
			if (dic.ContainsKey ("Vibrate")) {
				Vibrate = ObnedorTools.ToBool (dic["Vibrate"]);
			}

			if (dic.ContainsKey ("AutoUseFeather")) {
				AutoUseFeather = ObnedorTools.ToBool (dic["AutoUseFeather"]);
			}

			if (dic.ContainsKey ("ShowGainFeatherPopup")) {
				ShowGainFeatherPopup = ObnedorTools.ToBool (dic["ShowGainFeatherPopup"]);
			}

			if (dic.ContainsKey ("GainFeatherDate")) {
				GainFeatherDate = dic ["GainFeatherDate"] as string;
			}

			if (dic.ContainsKey("InviteeFlag")) {
				InviteeFlag = ObnedorTools.ToBool(dic["InviteeFlag"]);
			}

			if (dic.ContainsKey ("HandoverLock")) {
				HandoverLock = ObnedorTools.ToBool(dic["HandoverLock"]);
			}
	
			if (dic.ContainsKey ("HandoverCode")) {
				HandoverCode = dic ["HandoverCode"] as string;
			}

			if (dic.ContainsKey ("InvitedCount")) {
				InvitedCount = ObnedorTools.ToInt(dic["InvitedCount"],0);
			}

			if (dic.ContainsKey ("IsContinueGame")) {
				IsContinueGame = ObnedorTools.ToBool (dic["IsContinueGame"]);
			}

			if (dic.ContainsKey ("KusanoneCount")) {
				KusanoneCount = ObnedorTools.ToInt(dic["KusanoneCount"],0);
			}
			if (dic.ContainsKey ("KusanoneRank")) {
				KusanoneRank = ObnedorTools.ToInt(dic["KusanoneRank"],0);
			}

			if (dic.ContainsKey ("KusanoneRankName")) {
				KusanoneRankName = dic["KusanoneRankName"].ToString();
			}

			// A stored null is skipped, so LastChargeTime keeps its value instead of ToString
			// being called on null.
			if (dic.ContainsKey ("LastChargeTime")
			    && dic ["LastChargeTime"] != null) {
				LastChargeTime = dic ["LastChargeTime"].ToString ();
			}

			if (dic.ContainsKey ("FontNumOfLine")) {
				FontNumOfLine = ObnedorTools.ToInt (dic ["FontNumOfLine"], 0);
			}
			if (dic.ContainsKey ("FontInterval")) {
				FontInterval = ObnedorTools.ToFloat (dic ["FontInterval"]);
			}
			if (dic.ContainsKey ("Language")) {
				Language = dic ["Language"] as string;
				// Localization switches to the loaded language as soon as it is read.
				Localization.language = Language;
			}

			if (dic.ContainsKey ("KusanoneRankDataList")
			    && dic ["KusanoneRankDataList"] != null) {
				Debug.Log ("load rank data: " + dic ["KusanoneRankDataList"]);
				var l = MiniJSON.Json.Deserialize (dic ["KusanoneRankDataList"] as string) as Dictionary<string, object>;
				// If the parsed result is not a dictionary, the table from initParameters is kept.
				if (l != null) {
					Debug.Log ("load ok");
					KusanoneRankDataList = l;
				}
			}

			if (dic.ContainsKey ("ShowedKusanonePopup")
			    && dic ["ShowedKusanonePopup"] != null) {
				Debug.Log ("load ShowedKusanonePopup: " + dic ["ShowedKusanonePopup"]);
				var l = MiniJSON.Json.Deserialize (dic ["ShowedKusanonePopup"] as string) as Dictionary<string, object>;
				if (l != null) {
					Debug.Log ("set obj");
					ShowedKusanonePopup = l;
				}
			}

			if (dic.ContainsKey ("isDebugKusanoneLimitOff")) {
				this.isDebugKusanoneLimitOff = ObnedorTools.ToBool(dic["isDebugKusanoneLimitOff"]);
			}

			if (dic.ContainsKey("CColumn2Flags")
			    && dic["CColumn2Flags"] != null) {
				// Loaded entries overwrite slots by index starting at 0. A shorter stored array
				// leaves the later slots at their defaults.
				var array = MiniJSON.Json.Deserialize (dic["CColumn2Flags"] as string) as List<object>;
				if (array != null) {
					for (int i = 0; i < array.Count; i++) {
						if (array [i] == null) {
							this.CColumn2Flags [i] = null;
						} else {
							this.CColumn2Flags[i] = array [i].ToString();
						}
					}
				}
			}
			if (dic.ContainsKey("CColumn2ReadFlags") && dic["CColumn2ReadFlags"] != null) {
				var array = MiniJSON.Json.Deserialize (dic ["CColumn2ReadFlags"] as string) as List<object>;
				if (array != null) {
					for (int i = 0; i < array.Count; i++) {
						if (array [i] == null) {
							this.CColumn2ReadFlags [i] = null;
						} else {
							CColumn2ReadFlags [i] = array [i].ToString ();
						}
					}
				}
			}

			if (dic.ContainsKey("IsPlatformHandoverChecked")) {
				this.IsPlatformHandoverChecked = ObnedorTools.ToBool(dic["IsPlatformHandoverChecked"]);
			}
		}

		#region Control

		/// <summary>
		/// サウンドスイッチ
		/// </summary>
		public void setSound(bool isON) {
			this.Sound = isON;

			DataManager.GetDataManager ().WriteSaveData ();
		}

		/// <summary>
		/// バイブレーションスイッチ
		/// </summary>
		public void setVibrate(bool isON) {
			this.Vibrate = isON;
			
			DataManager.GetDataManager ().WriteSaveData ();
		}

		/// <summary>
		/// 自動で使うスイッチ
		/// </summary>
		public void setAutoUseFeather(bool isAuto) {
			this.AutoUseFeather = isAuto;
			
			DataManager.GetDataManager ().WriteSaveData ();
		}

		#endregion

		/// <summary>
		/// Always raises the popup flag and saves. The date is replaced only when gDate has at
		/// least one character.
		/// </summary>
		public void SetGainDailyFeatherFlag(string gDate = "") {
			this.ShowGainFeatherPopup = true;
			if (gDate.Length > 0) this.GainFeatherDate = gDate;
			
			DataManager.GetDataManager ().WriteSaveData ();
		}

		public void ConsumeGainDailyFeatherFlag() {
			// Clears the popup flag that SetGainDailyFeatherFlag raises, then saves.
			this.ShowGainFeatherPopup = false;
			
			DataManager.GetDataManager ().WriteSaveData ();
		}

		public void HandoverLockON() {
			this.HandoverLock = true;
			
			DataManager.GetDataManager ().WriteSaveData ();
		}
		
		public void HandoverLockOFF() {
			this.HandoverLock = false;
			
			DataManager.GetDataManager ().WriteSaveData ();
		}

		public void SetHandoverCode(string code) {
			// Null and empty input both store string.Empty, so HandoverCode is not null after this
			// call.
			if (string.IsNullOrEmpty (code)) {
				this.HandoverCode = string.Empty;
			} else {
				this.HandoverCode = code;
			}
			
			DataManager.GetDataManager ().WriteSaveData ();
		}

		public void SetLastChargeTime(string time) {
			// Saves only when the value changes, so reporting the same time again causes no write.
			if (LastChargeTime != time) {
				LastChargeTime = time;
				DataManager.GetDataManager ().WriteSaveData ();
			}
		}

		/// <summary>
		/// 一行あたりの文字数の保存
		/// </summary>
		/// <param name="numOfLine">Number of line.</param>
		public void SetFontNumOfLine(int numOfLine) {
			// Same pattern as SetLastChargeTime: an unchanged value is not saved.
			if (FontNumOfLine != numOfLine) {
				FontNumOfLine = numOfLine;
				
				DataManager.GetDataManager ().WriteSaveData ();
			}
		}

		/// <summary>
		/// 一文字ごとの表示間隔の保存
		/// </summary>
		/// <param name="interval">Interval.</param>
		public void SetFontInterval(float interval) {
			// Uses exact float comparison, so any different interval, however small the
			// difference, triggers a save.
			if (FontInterval != interval) {
				FontInterval = interval;
				
				DataManager.GetDataManager ().WriteSaveData ();
			}
		}

		/// <summary>
		/// 言語の保存
		/// </summary>
		/// <param name="language">Language.</param>
		public void SetLanguage(string language) {
			if (Language != language) {
				// Localization is switched together with the saved value, before the write.
				Language = language;
				Localization.language = language;
				DataManager.GetDataManager ().WriteSaveData ();
			}
		}

		/// <summary>
		/// 途中から始めるコンティニューフラグの保存
		/// </summary>
		/// <param name="isContinueGame">Flag.</param>
		public void SetContinueGameFlg(bool isContinueGame) {
			// Writes only when the continue flag actually flips.
			if (IsContinueGame != isContinueGame) {
				IsContinueGame = isContinueGame;
				
				DataManager.GetDataManager ().WriteSaveData ();
			}
		}

		public Dictionary<string, object> GetKusanoneRankData(int rank)
		{
			// Rank 3 looks up key "3". An unknown rank makes the indexer throw
			// KeyNotFoundException, and an entry that is not a dictionary returns null.
			string key = rank+"";
			return this.KusanoneRankDataList[key] as Dictionary<string, object>;
		}

		public bool isShowedRankPopup(int rank) {
			// Ranks below 1 always report as shown, so they never need a popup record.
			if (rank < 1) {
				return true;
			}

			string key = rank+"";
			if (this.ShowedKusanonePopup.ContainsKey (key)) {
				// Only the string "1" counts as shown. A stored "0" or a missing key returns
				// false.
				return this.ShowedKusanonePopup [key].Equals("1")?true:false;
			}
			return false;
		}

		public void SetShowedRankPopup(int rank, bool flg) {
			string key = rank+"";
			// Stores "1" or "0" but does not save, so the change persists only with the next write
			// made elsewhere.
			this.ShowedKusanonePopup [key] = flg ? "1" : "0";
		}
		public void ClearShowedRankPopup() {
			this.ShowedKusanonePopup.Clear();
		}


		public bool isCCall2ReadCheck() {
			// Returns true at the first slot whose flag is "1" and whose read flag is "0", and
			// false if no slot matches.
			for (int i = 0; i < CColumn2Flags.Length; i++) {
				if (CColumn2Flags[i].Equals("1") 
				    && CColumn2ReadFlags[i].Equals("0")) {
					return true;
				}
			}
			return false;
		}

		public bool isCCall2ReadCheck(int no) {
			// An index outside the array, which is 0 to 12 with the default size, throws
			// IndexOutOfRangeException.
			if (CColumn2Flags[no].Equals("1") && CColumn2ReadFlags[no].Equals("0")) {
				return true;
			}
			return false;
		}

		public void setSCCall2Read(int no) {
			// Marks slot no as read and saves, without checking that slot's own flag.
			CColumn2ReadFlags[no] = "1";
			
			DataManager.GetDataManager ().WriteSaveData ();
		}
	}
}
