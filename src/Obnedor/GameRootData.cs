/*
 * Holds story progress and converts it to and from a key-value dictionary for saving. The progress
 * is the furthest chapter and paragraph reached, the current script and page, and a string-valued
 * flag table. initParameters must run before the progress properties are used, because it creates
 * the EntangledInt holders they read and write. A flag counts as set when its key is present and
 * its value is not "0", so the clearing methods store "0" rather than removing keys. Most setters
 * save at once through the data manager. Open/CloseKusanoneWall change only memory, and
 * SetTopChapter skips the write when fileWrite is false.
 */
using System;
using System.Collections.Generic;
using Obnedor;
using Obnedor.UniLib;
using ScenarioEngine;
using UnityEngine;

namespace Obnedor
{
	public class GameRootData : SaveDataBase
	{
		// About Key-Value 
		private const string TOP_CHAPTER = "chapter";
		private const string TOP_PARAGRAPH = "paragraph";
		private const string SCRIPT = "script";
		private const string PAGE = "page";
		private const string FLAGS = "flags";

		private const string SAVE_DATA_VERSION = "savedataversion";

		/// <summary>
		/// Backing holders for TopChapter and TopParagraph. They are null until initParameters
		/// creates them.
		/// </summary>
		private EntangledInt _TopChapter;
		private EntangledInt _TopParagraph;
		public int TopChapter {
			get {
				return this._TopChapter.Value;
			}
			private set {
				this._TopChapter.Value = value;
			}
		}

		public int TopParagraph {
			get { 
				return this._TopParagraph.Value;
			}
			private set {
				this._TopParagraph.Value = value;
			}
		}

		public string Script { get; set; }
		public int Page { get; set; }
		public Dictionary<string, string> Flags { get; set; }	// flag hash
		public Dictionary<string, string> TempFlags { get; set; }	// ゲームを再開すれば消える flag

		/// <summary>
		/// The version this code writes. LastSaveDataVersion stays 1 unless a loaded dictionary
		/// carries a savedataversion key.
		/// </summary>
		public int NowSaveDataVersion = 1;
		public int LastSaveDataVersion = 1;
	
		public GameRootData()
		{
			
		}

		public override void initParameters()
		{
			_TopChapter = new EntangledInt();
			this.TopChapter = 1;
			_TopParagraph = new EntangledInt();
			this.TopParagraph = 1;

			this.Script = string.Empty;
			this.Page = 1;
			this.Flags = new Dictionary<string, string>();
		}

		public override System.Collections.Generic.Dictionary<string, object> getDictionaryObjects()
		{
			Dictionary<string, object> dic = new Dictionary<string, object>();
			
			// The progress values go out as plain ints, and Flags goes out as the dictionary
			// object itself.
			dic[TOP_CHAPTER] = this.TopChapter;
			dic[TOP_PARAGRAPH] = this.TopParagraph;

			dic[SCRIPT] = this.Script;
			dic[PAGE] = this.Page;
			dic[FLAGS] = this.Flags;
			dic[SAVE_DATA_VERSION] = this.NowSaveDataVersion;
			return dic;
		}

		public override void setDictionaryObjects(Dictionary<string, object> dic)
		{
			// An absent key leaves the current value in place, so defaults from initParameters
			// survive partial data. Each ToInt call is given 0 as its fallback.
			if (dic.ContainsKey(TOP_CHAPTER)) {
				this.TopChapter = ObnedorTools.ToInt(dic[TOP_CHAPTER], 0);
			}

			if (dic.ContainsKey(TOP_PARAGRAPH)) {
				this.TopParagraph = ObnedorTools.ToInt(dic[TOP_PARAGRAPH], 0);
			}
			
			if (dic.ContainsKey(SCRIPT)) {
				this.Script = dic[SCRIPT].ToString ();
			}
			
			if (dic.ContainsKey(PAGE)) {
				this.Page = ObnedorTools.ToInt(dic[PAGE], 0);
			}
			
			if (dic.ContainsKey(FLAGS)) {
				// The whole flag table is replaced by the result of JsonToDictionary on the stored
				// value.
				this.Flags = ScenarioEngine.Utility.JsonToDictionary<string>(dic[FLAGS]); 
			}

			if (dic.ContainsKey(SAVE_DATA_VERSION)) {
				this.LastSaveDataVersion = ObnedorTools.ToInt(dic[SAVE_DATA_VERSION],0);
			}
		}

		#region SetAndReset 

		public void SetTopChapter(int chapt, int para, bool fileWrite = true)
		{
			// Progress only moves forward. Starting from chapter 2, paragraph 5: (3,1) gives 3/1,
			// (2,7) gives 2/7, and (2,3) or (1,9) change nothing. The save still happens unless
			// fileWrite is false.
			if (this.TopChapter <= chapt) {
				if (this.TopChapter < chapt) {
					this.TopChapter = chapt;
					this.TopParagraph = para;
				}
				if (this.TopParagraph < para) {
					this.TopParagraph = para;
				}
			}
			if (fileWrite) {
				DataManager.GetDataManager().WriteSaveData ();
			}
		}

		/// <summary>
		/// フラグの制御
		/// </summary>
		public void SetCurtaincallFlg(bool isOpen) {
			// Stored as "1" or "0" to match IsFlagExist, which treats "0" as unset.
			this.Flags["curtaincall_open"] = (isOpen ? "1" : "0");
			
			// 保存コール
			DataManager.GetDataManager().WriteSaveData ();
		}

		public void SetCpapterControllerFlg(string setkey)
		{
			this.Flags[setkey] = "1";
			
			DataManager.GetDataManager().WriteSaveData ();
		}

		/// <summary>
		/// デバッグ用・チャプターコントローラフラグを削除
		/// </summary>
		public void DebugClearAllCpapterControllerFlg()
		{
			if (this.Flags == null || this.Flags.Count == 0) return;
			
			// The keys are copied to an array first, because assigning through the indexer while
			// enumerating Keys would invalidate the enumerator.
			var keys = new string[this.Flags.Count];
			this.Flags.Keys.CopyTo(keys, 0);
			
			foreach (var key in keys) {
				if (key.StartsWith("cp_")) {
					this.Flags[key] = "0";
				}
			}
			
			DataManager.GetDataManager().WriteSaveData ();
		}
		
		public void DebugClearAllFlowFlg()
		{
			if (this.Flags == null || this.Flags.Count == 0) return;
			
			// Uses the same key snapshot as above, here matching keys that start with ps_ or
			// clear_cp.
			var keys = new string[this.Flags.Count];
			this.Flags.Keys.CopyTo(keys, 0);
			
			foreach (var key in keys) {
				if (key.StartsWith("ps_") || key.StartsWith("clear_cp")) {
					Debug.Log("clear flag "+key);
					this.Flags[key] = "0";
				}
			}
			
			DataManager.GetDataManager().WriteSaveData ();
		}

		public void DebugClearFlowFlg(string setkey)
		{
			// Returns without saving when Flags is null or empty. Otherwise it writes "0" under
			// setkey whether or not the key existed.
			if (this.Flags == null || this.Flags.Count == 0) return;
			this.Flags[setkey] = "0";
			DataManager.GetDataManager().WriteSaveData ();
		}

		public void DebugSetFlowFlg(string setkey)
		{
			// 999 is not "0", so IsFlagExist reports this flag as set.
			this.Flags[setkey] = "999";
			DataManager.GetDataManager().WriteSaveData ();
		}
		
		public void DebugSetFlowFlg(string setkey, string strflg)
		{
			this.Flags[setkey] = strflg;
			DataManager.GetDataManager().WriteSaveData ();
		}

		/// <summary>
		/// 現在クリアされた第○章の数をかぞえる.
		/// </summary>
		/// <returns></returns>
		public int GetAmountOfChapterHeaderPassed()
		{
			int num = 0;
			if (this.Flags != null && this.Flags.Count > 0) {
				foreach (var key in this.Flags.Keys) {
					DeviceConsole.Log ("key = " + key);
					// IndexOf matches cp_ anywhere in the key and the value is never checked, so a
					// key holding "0" is still counted.
					if (key.IndexOf ("cp_") >= 0) {
						num++;
						DeviceConsole.Log ("Count upped " + num);
					}
				}
			}

			return num;
		}

		public int GetFlagExistsNum(object dic)
		{
			int num = 0;
			
			// The argument is flattened into a dictionary, and its values, not its keys, are the
			// flag names that get checked.
			Dictionary<string, object> flagNames = ObnedorTools.ToSimpleDictionary (dic);
			foreach (string key in flagNames.Values) {
				if (IsFlagExist(key)) {
					num++;
				}
			}
			
			return num;
		}

		/// <summary>
		/// フラグが存在しているかチェック.
		/// </summary>
		/// <returns><c>true</c>, if flag exist was ised, <c>false</c> otherwise.</returns>
		public bool IsFlagExist(string flagName)
		{
			// A missing key and the value "0" both count as unset. Any other value, such as "1" or
			// "999", counts as set.
			if (this.Flags == null) return false;

			if (!this.Flags.ContainsKey(flagName)) {
				return false;
			}
			if (this.Flags[flagName].Equals ("0")) {
				return false;
			}
			return true;
		}

		public void OpenKusanoneWall(int no)
		{
			// The number is padded to two digits: 3 gives kusanonewall03 and 12 gives
			// kusanonewall12.
			string key = string.Format ("kusanonewall{0:00}", no);
			this.Flags[key] = "1";
		}
		public void CloseKusanoneWall(int no) {
			string key = string.Format ("kusanonewall{0:00}", no);
			this.Flags[key] = "0";

			// 保存コールは後にまわす
		}
		#endregion
	}
}
