using UnityEngine;
using System.Collections;
using System.IO;
using System;
using System.Text;
using System.Security.Cryptography;
using Obnedor.UniLib;
using System.Collections.Generic;
using System.Linq;
#if UNITY_4
using Hashtable=System.Collections.Hashtable;
#endif
using MiniJSON;

namespace Obnedor{
	///<summary> 
	///全体のデータや設定を管理するマネージャー
	///DataManager.dataManager.～で各種データにアクセス可能
	///</summary>
	public class DataManager : MonoBehaviour {
		// Data
		const string JSON_KEY_SYSTEM = "system";
		const string JSON_KEY_DEFFF = "defff";
		const string JSON_KEY_AUTOSAVE = "autosave";
		const string JSON_KEY_CONTINUE_SAVEDATA = "continue_savedata";
		public static DataManager dataManager = null;
		public SystemSaveData systemSaveData;
		public LimiterItems limiterItems;
		public GameRootData gameRootData;
		public ContinueData autoSaveData;
		public List<ContinueData> continueData;
		public List<ItemConsumeQueue> itemConsumeData;
		public HistoryData historyData;

		public bool isSaveData { get; private set; }	 //セーブファイルの有無
		public Dictionary<string, object> nextSceneParam;
		public ChapterInfo[] chapterInfo;
		
		const string SaveDataPath = "/aliceHD_savedata.dat";
		const string ContinueDataPath = "/aliceHD_continue.dat";
		const string HistoryDataPath = "/aliceHD_history.dat";
		
		
		//ジャマ文字列
		const string JammerString = "JAMMER_KEY_PLACEHOLDER";

		//セーブデータのバージョン
		const int SaveDataVersion = 16777216; // bigEndian 01|00|00|00 = 1
		
		//現状お小遣い最大使用可能数
		const int TotalUseFeathers = 253;

		//コンティニュースロット数
		public const int saveSlotNum = 5;

		// シナリオ一周フラグのkey
		const string CompAllReadKey = "clear";
        
		// 書き込み中フラグ

		private bool nowSaving;

		#region <Property>
		public static string URL_UserGuideTop{//ゲーム情報トップページ
			get{return MFRequest.BaseURL + "/userguide/top.php";}
			set{}
		}
		
		//プレゼント画像のベースURL
		public static string URL_PresentImage{
			get{return MFRequest.BaseURL + "/present/";}
			set{}
		}
		public static string URL_UserGuideWallPaperConditions{//ゲーム情報壁紙取得条件
			get{return MFRequest.BaseURL+ "/userguide/wpconditions.php";}
			set{}
		}
		#endregion

		/// <summary> 
		/// DataManagerを取得します
		/// </summary>
		public static DataManager GetDataManager(){
			if(dataManager == null) {
				CommonManager cm = CommonManager.GetInstance();
				dataManager = cm.GetOptionManager<DataManager>();
			}
			return dataManager;
		}

		void Awake () {
			initParameters();
			initChapterInformation();
		}
        void LateUpdate() {
        }

		void initChapterInformation(){
		}
		
		/// <summary> 
		/// パラメーターを初期化
		/// </summary>
		public void initParameters(){
			Debug.Log("start init parameters");
			nextSceneParam = new Dictionary<string, object>();
			systemSaveData = new SystemSaveData();
			systemSaveData.initParameters();
			limiterItems = new LimiterItems();
			limiterItems.initParameters();
			gameRootData = new GameRootData();
			gameRootData.initParameters();
			autoSaveData = new ContinueData();
			autoSaveData.initParameters();
			historyData = new HistoryData(6u, Application.persistentDataPath + HistoryDataPath);
			continueData = new List<ContinueData>(saveSlotNum);
			for(int i=0;i<saveSlotNum;i++) {
				continueData.Add(new ContinueData());
				continueData[i].initParameters();
			}
			itemConsumeData = new List<ItemConsumeQueue>();

			ReadFromFile();
		}
        
		/// <summary>
		/// 各ファイルを削除
		/// </summary>
		public void DeleteParameters() {
			string savedataPath = Application.persistentDataPath + SaveDataPath;
			if (File.Exists(savedataPath)) {
				File.Delete(savedataPath);
			}
			savedataPath = Application.persistentDataPath + ContinueDataPath;
			if (File.Exists(savedataPath)) {
				File.Delete(savedataPath);
			}
			historyData.DeleteAll();
		}
        
		
		/// <summary> 
		/// ファイルから初期化する
		/// </summary>
		void ReadFromFile () {
			string path = Application.persistentDataPath + SaveDataPath;
			if(readTextFromBinaryFile(path) != null){
				var save_str = readTextFromBinaryFile(path);
				var JSON_dic = Json.Deserialize(save_str) as Dictionary<string,object>;
				if(JSON_dic.ContainsKey("systemSaveData")){
					var systemSaveData_dic = JSON_dic["systemSaveData"].ToSimpleDictionary();
					systemSaveData.setDictionaryObjects(systemSaveData_dic);
				}
				if(JSON_dic.ContainsKey("limiterItems")){
					var limiterItems_dic = JSON_dic["limiterItems"].ToSimpleDictionary();
					limiterItems.setDictionaryObjects(limiterItems_dic);
				}
				if(JSON_dic.ContainsKey("gameRootData")){
					var gameRootData_dic = JSON_dic["gameRootData"].ToSimpleDictionary();
					gameRootData.setDictionaryObjects(gameRootData_dic);
				}
				if(JSON_dic.ContainsKey("itemConsumeData")){
					var itemConsumeData_list = JSON_dic["itemConsumeData"].ToList();
					itemConsumeData = new List<ItemConsumeQueue>();
					foreach (var item in itemConsumeData_list) {
						itemConsumeData.Add(ItemConsumeQueue.Create(item.ToSimpleDictionary()));
					}
				}
			}
			path = Application.persistentDataPath + ContinueDataPath;
			if(readTextFromBinaryFile(path) != null){
				var save_str = readTextFromBinaryFile(path);
				var JSON_dic = Json.Deserialize(save_str) as Dictionary<string,object>;
				if(JSON_dic.ContainsKey("autoSaveData")){
					var autoSaveData_dic = JSON_dic["autoSaveData"].ToSimpleDictionary();
					autoSaveData.setDictionaryObjects(autoSaveData_dic);
				}
				if(JSON_dic.ContainsKey("continueData")){
					var continueData_dic = JSON_dic["continueData"].ToSimpleDictionary();
					for(int i=0;i<saveSlotNum;i++) {
						Dictionary<string,object> slotDic = continueData_dic[(i+1).ToString()].ToSimpleDictionary();
						continueData[i].setDictionaryObjects(slotDic);
					}
				}
				isSaveData = true;
			}else{
				isSaveData = false;
			}
			
			DeviceConsole.Log(limiterItems.ToString());
			DeviceConsole.Log(systemSaveData.ToString());
		}
		
		
		/// <summary> 
		/// バイナリファイルからBOM付きUnicodeの文字列を取得
		/// </summary>
		string readTextFromBinaryFile(string path) {
			if(File.Exists(path)){
				using (FileStream fs = new FileStream(path, FileMode.Open, FileAccess.Read)) {
					byte[] aBytes = new byte[fs.Length];
					fs.Read(aBytes, 0, aBytes.Length);

					fs.Close();

					// バージョンの4バイトに満たなければ null を返す
					if(aBytes.Length < 4){
						return null;
					}

					// バージョンチェック
					var version = ((int)aBytes[0] << 24)+ ((int)aBytes[1] << 16)+ ((int)aBytes[2] << 8) + (int)aBytes[3];
					// バージョンが異なったら null を返す
					if(version == SaveDataVersion){
						var srcBytes = new byte[aBytes.Length-4];
						Array.Copy( aBytes, 4, srcBytes, 0, srcBytes.Length );
						srcBytes = jamDecode(srcBytes);
						return System.Text.Encoding.Unicode.GetString(srcBytes);
					}else{
						return null;
					}
				}
			}else{
				return null;
			}
		}

		public bool WriteSaveDataOnApplicationPause() {
			if(nowSaving) {
				return false;
			}
			
            WriteSaveData();
            return true;
		}

		/// <summary>
		/// セーブデータの書き込み（シナリオ選択画面でのみ行われる）
		/// </summary>
		public void WriteSaveData() {
			Debug.Log("DataManager.WriteSaveData()");
            if(!nowSaving) {
                nowSaving = true;
                WriteSaveDataBody();
                nowSaving = false;
            }
        }

        void WriteSaveDataBody() {
            bool result = false;
            // 　リトライ回数
            for(int i=0; i<5; i++) {
                result = WriteSaveDataBody_B();
                if(result) {
                    break;
                }
            }
			// セーブファイルの存在の確認
			result = true;

			var save_path = Application.persistentDataPath + SaveDataPath;
			if(File.Exists(save_path)){
				using (FileStream fs = new FileStream(save_path, FileMode.Open, FileAccess.Read)) {
					if(fs.Length <= 0) {
						result = false;
					}
					fs.Close();
				}
			}else{
				result = false;
			}

			var continue_path = Application.persistentDataPath + ContinueDataPath;
			if(File.Exists(continue_path)){
				using (FileStream fs = new FileStream(continue_path, FileMode.Open, FileAccess.Read)) {
					if(fs.Length <= 0) {
						result = false;
					}
					fs.Close();
				}
			}else{
				result = false;
			}

			// 不備がどれかあったらrety!
			if(!result) {
				WriteSaveDataBody_B();
			}
		}
		
		bool WriteSaveDataBody_B() {
			//セーブファイルの書き込み
			var save_path = Application.persistentDataPath + SaveDataPath;
			var continue_path = Application.persistentDataPath + ContinueDataPath;
			var dicSaveTable = new Dictionary<string,object>();

			//System
			dicSaveTable.Add("systemSaveData",systemSaveData.getDictionaryObjects());

			//Limiter
			dicSaveTable.Add("limiterItems",limiterItems.getDictionaryObjects());
			
			//Game
			dicSaveTable.Add("gameRootData",gameRootData.getDictionaryObjects());

			//ItemConsumeData
			var item_table = new List<Dictionary<string,object>>();
			if(itemConsumeData == null){
				itemConsumeData = new List<ItemConsumeQueue>();
			}
			foreach (var item in itemConsumeData) {
				item_table.Add(item.ToDictionary());
			}
			dicSaveTable.Add("itemConsumeData", item_table);

			//JSONに変換
			var save_json = Json.Serialize(dicSaveTable);
			bool result = false;
            for(int i=0; i<5; i++) {
                result = writeBytesFromText(save_path, save_json);
                if(result) {
                    break;
                }
            }
            if(!result) {
                return false;
            }
			
			
			//コンティニュー・オートセーブ
			dicSaveTable = new Dictionary<string,object>();

			//AutoSave
			dicSaveTable.Add("autoSaveData",autoSaveData.getDictionaryObjects());

			//ContinueSave
			var slot_dic = new Dictionary<string,object>();
			if(continueData == null){
				continueData = new List<ContinueData>(saveSlotNum);
				for(int i=0;i<saveSlotNum;i++) {
					continueData.Add(new ContinueData());
					continueData[i].initParameters();
				}
			}
			for(int i=0;i<saveSlotNum;i++) {
				while(continueData.Count < i+1){
					continueData.Add(new ContinueData());
					continueData[continueData.Count-1].initParameters();
				}
				slot_dic[(i+1).ToString()] = continueData[i].getDictionaryObjects();
			}
			dicSaveTable.Add("continueData",slot_dic);

			//JSON変換
			save_json = Json.Serialize(dicSaveTable);

            for(int i=0; i<5; i++) {
                result = writeBytesFromText(continue_path, save_json);
                if(result) {
                    break;
                }
            }
            if(!result) {
                return false;
            }

			DeviceConsole.Log("Written SaveFile");

            return true;
		}
		
		bool writeBytesFromText(string path, string texts) {
			// Unicodeでバイナリに書き込み	
			byte[] textBytes = System.Text.Encoding.Unicode.GetBytes(texts);
			byte[] dstBytes = new byte[textBytes.Length+4];
			
			textBytes = jamEncode(textBytes);

			dstBytes[0] = (byte)((SaveDataVersion>>24) & 0xFF);
			dstBytes[1] = (byte)((SaveDataVersion>>16) & 0xFF);
			dstBytes[2] = (byte)((SaveDataVersion>>8) & 0xFF);
			dstBytes[3] = (byte)((SaveDataVersion>>0) & 0xFF);
			
			Array.Copy( textBytes, 0, dstBytes, 4, textBytes.Length );

			try{
				if(!File.Exists(path)){
					using(FileStream fs = new FileStream(path, FileMode.Create)){
						fs.Close();
					}
				}

				var nowDate = DateTime.Now;
				var temporary = path + "_temp" + nowDate.ToUnixTime() + nowDate.Millisecond;

				using (FileStream fs = new FileStream(temporary, FileMode.Create)) {
					fs.Write(dstBytes,0,dstBytes.Length);
					fs.Flush();
					fs.Close();
				}

				// ファイルが出来ているかチェック
				FileInfo fInfo = new FileInfo(temporary);
				if(fInfo.Length == 0) {
					return false;
				}

				// ファイル書き込み後の再度書き込みチェック
				if(!CheckSaveData(temporary)) {
					return false;
				}
				
				// ファイルを置き換え
				File.Replace(temporary, path, null);

				// 置き換え直後のチェック
				if(!CheckSaveData(path)) {
					return false;
				}
				
			}
			catch(Exception e){
				Debug.Log(e);
				return false;
			}
			
			return true;
		}

		//セーブファイルの書き込みチェック
		bool CheckSaveData(string path) {
			// ファイル書き込み後の再度書き込みチェック
			string textData = readTextFromBinaryFile(path);
			if(textData.Length == 0) {
				return false;
			}

			Dictionary<string,object> JSON_dic = Json.Deserialize(textData) as Dictionary<string,object>;
			if(JSON_dic == null || JSON_dic.Keys.Count == 0) {
				return false;
			}

			// 全てのチェックに通ったら
			return true;
		}

		/// <summary>
		/// データ汚染して書き込む
		/// </summary>
		byte[] jamEncode(byte[] src){
			//文字列の取得
			var jamdata = System.Text.Encoding.ASCII.GetBytes(JammerString);
			int i;
			int jammerIndex = 0;
			byte operation = 1;
			for ( i=0; i<src.Length; i++ ){
				src[i] = (byte)(src[i]^jamdata[jammerIndex]);
				src[i] = (byte)(src[i]+operation);
				jammerIndex = (jammerIndex+1) % jamdata.Length;
				operation++;
			}
			return src;
		}

		/// <summary>
		/// データ復元して出力
		/// </summary>
		byte[] jamDecode(byte[] src){
			//文字列の取得
			var jamdata = System.Text.Encoding.ASCII.GetBytes(JammerString);
			int i;
			int jammerIndex = 0;
			byte operation = 1;
			for ( i=0; i<src.Length; i++ ){
				src[i] = (byte)(src[i]-operation);
				src[i] = (byte)(src[i]^jamdata[jammerIndex]);
				jammerIndex = (jammerIndex+1) % jamdata.Length;
				operation++;
			}
			return src;
		}

		/// <summary>
		/// ItemConsumeDataに追加
		/// </summary>
		public void CreateQueue(ItemConsumeQueue.QueueType type){
			string GUID = "";
			var isCreate = true;
			while(isCreate){
				GUID = ItemConsumeQueue.CreateGUID();
				var guid_search = itemConsumeData.Find((obj) => obj.transactionID == GUID);
				if(guid_search == null){
					itemConsumeData.Add(ItemConsumeQueue.Create(type,GUID));
					isCreate = false;
				}
			}
		}

		/// <summary>
		/// ItemConsumeDataで使用したらRemoveする
		/// </summary>
		public void ConsumeQueue(string transaction_id){
			var res = itemConsumeData.Find((obj) => obj.transactionID == transaction_id);
			if(res != null){
				itemConsumeData.Remove(res);
			}
		}

		/// <summary>
		/// 全データのRemove
		/// </summary>
		public void DeleteQueue(){
			itemConsumeData = new List<ItemConsumeQueue>();
			WriteSaveData();
		}

#region フェザーを使う
		/// <summary> 
		/// お小遣いを使う
		/// </summary>
		public bool UsePocketFeather(){
			if(limiterItems.FeatherNum <= 0) {
				return false;
			}
			limiterItems.AddFeatherNum(-1);
			//キューに入れる
			this.CreateQueue(ItemConsumeQueue.QueueType.pocket_feather);
			return true;
		}
        
		/// <summary> 
		/// おこづかいストックを使う（追加）
		/// </summary>
		public bool UseStockFeather() {
			if(limiterItems.StockFeatherNum <= 0) {
				return false;
			}
			limiterItems.AddStockFeatherNum(-1);
			//キューに入れる
			this.CreateQueue(ItemConsumeQueue.QueueType.pocket_feather);
			return true;
		}    
#endregion
     
		/// <summary>
		/// リストア用のデータ辞書を作成
		/// </summary>
		public Dictionary<string, object> CreateRestoreSaveDataDictionay() {
			var dict = new Dictionary<string, object>();
			var autosave_dic = new Dictionary<string, object>();
			var continue_dics = new Dictionary<string, object>();

			// system
			dict.Add(JSON_KEY_SYSTEM, gameRootData.getDictionaryObjects());
            
			// autosave
			autosave_dic.Add(JSON_KEY_AUTOSAVE, autoSaveData.getDictionaryObjects());
            
			// continue_savedata
			for (int i = 0; i < saveSlotNum; i++) {
				continue_dics.Add("slot:" + (i+1).ToString(), continueData[i].getDictionaryObjects());
			}
			autosave_dic.Add(JSON_KEY_CONTINUE_SAVEDATA, continue_dics);

			// defff
			dict.Add(JSON_KEY_DEFFF, autosave_dic);

			return dict;
		}
        
		/// <summary> 
		/// リストア用のデータ辞書からデータを復元
		/// </summary>
		IEnumerator RestoreSaveDataFromDictionay (Dictionary<string, object> dictionary) {
			// リストアのデータがなかったら直さず返す
			if(dictionary == null) {
				DeviceConsole.Log("Restore SaveData Empty");
				yield break;
			}
			DeviceConsole.Log("Restore SaveData !!");

			var defff = dictionary[JSON_KEY_DEFFF].ToSimpleDictionary();
            
			autoSaveData.initParameters();
			autoSaveData.setDictionaryObjects(defff[JSON_KEY_AUTOSAVE].ToSimpleDictionary());
            
			var slots = defff[JSON_KEY_CONTINUE_SAVEDATA].ToSimpleDictionary();
			for (int i=0; i<saveSlotNum; i++) {
				string key = "slot:" + (i+1).ToString();
				Debug.Log(continueData[i]);
				if(continueData[i] != null){
					continueData[i].initParameters();
				}
				if (slots.ContainsKey(key)) {
					continueData[i].setDictionaryObjects(slots[key].ToSimpleDictionary());
				}
			}

			gameRootData.setDictionaryObjects(dictionary[JSON_KEY_SYSTEM].ToSimpleDictionary());
		}
		
		/// <summary> 
		/// 取得したユーザデータをセットする
		/// </summary>
		public IEnumerator SetDataFromAPIResult(APIUserDataResult data){
			// シークレットIDをセット
			systemSaveData.UserID = data.member_id;
			// 招待コード
			systemSaveData.InviteCode = data.invite_code;
			// 招待されたユーザーフラグ
			systemSaveData.InviteeFlag = data.invitee_flg;
			// 招待者数
			systemSaveData.InvitedCount = data.invited_count;
			// くさのねランク
			systemSaveData.KusanoneRank = data.kusanone_rank;
			// くさのね獲得数
			systemSaveData.KusanoneCount = data.kusanone_count;
			// くさのねのランク名
			systemSaveData.KusanoneRankName = data.kusanone_rankname;
			// 最終充電時間をセット
			systemSaveData.LastChargeTime = data.lastChargeTime;
			
			// カーテンコール解放状況の更新（有効だったときのみ行う！）
            Debug.Log("curtaincall flg: " + data.curtaincall);
			if(data.curtaincall == true){
				gameRootData.SetCurtaincallFlg(data.curtaincall);
			}
            Debug.Log("gamedata curtaincall flg: " + gameRootData.IsFlagExist("curtaincall_open"));
            Debug.Log("shop update view curtaincall flg: " + DataManager.GetDataManager().gameRootData.IsFlagExist("curtaincall_open"));

			//フィールズ構造体にする
			limiterItems.SetDataFromAPIResult(data);
			
			systemSaveData.CColumn2Flags = data.ccolumn2_flgs;

			// ここまで来たらセーブファイルにする
			//リストアを優先してセットしているので、所持フェザー数等に問題がなければ記入した数値にする
			yield return StartCoroutine(RestoreSaveDataFromDictionay(data.restore_savedata));

			// カーテンコール解放状況の更新
			if(data.curtaincall == true){
				gameRootData.SetCurtaincallFlg(data.curtaincall);
			}
		}
		
		/// <summary> 
		/// もしくはおこづかい購入後のプレゼント増加分の2つからプレゼント（もしくはストック）に付与してもOKかを判定する
		/// 14.07.22時点では23:59以降の第６章からプレゼントされたもの+アイテム所持数で253を超えたらfalse（超えなければtrue）
		/// </summary>
		public bool canBuyWings(int iAdd){ // 購入した数分フェザーを追加して可能かかどうかを見る
			if(gameRootData.TopChapter >= 6){		
				int amountOfChapterHeaderPassed = gameRootData.GetAmountOfChapterHeaderPassed();
				if(amountOfChapterHeaderPassed + iAdd + limiterItems.FeatherNum + limiterItems.StockFeatherNum > TotalUseFeathers){
					return false;
				}else{
					return true;
				}
			}else{
				return true;
			}
		}
        
		public bool isCompleteAllScenarioRead() {
			if(gameRootData.Flags.ContainsKey(CompAllReadKey)) {
				return true;
			}
			return false;
		}
        
		public void SetCompleteAllScenarioRead() {
			if(!gameRootData.Flags.ContainsKey(CompAllReadKey)) {
				gameRootData.Flags[CompAllReadKey] = "1";
			}
		}
        
		/// <summary> 
		/// セーブデータがあるか
		/// </summary>
		public static bool isSaveDataFileExists(){
			var path = Application.persistentDataPath + SaveDataPath;

			if (!File.Exists(path)) {
				return false;
			}
            
			return true;
		}
		
#region <MFRequest>
		/// <summary> 
		/// APIから取得したデータを解析して値に反映
		/// </summary>
		public void ParseJSON(Dictionary<string,object> dictionary){
			StartCoroutine(_ParseJSON(dictionary));
		}
		
		/// <summary> 
		/// 解析用のコールーチン
		/// </summary>
		IEnumerator _ParseJSON(Dictionary<string,object> dictionary){
			bool bQueueError = false;
			
			if(dictionary == null){
				yield break;
			}
            
			// フェザー獲得フラグを先に見たいので先に取得しておく
			int gain_daily_wing = ObnedorTools.ToInt(dictionary["gain_daily_pocket"], 0);
			if(gain_daily_wing != 0){
				
				string gDate = string.Empty;
				if(dictionary.ContainsKey("last_charge_time")){
					gDate = dictionary["last_charge_time"].ToString();
				}
				dataManager.systemSaveData.SetGainDailyFeatherFlag(gDate);
			}
			
			APIUserDataResult userdata = new APIUserDataResult(dictionary);
			yield return StartCoroutine(SetDataFromAPIResult(userdata));

			if(dictionary.ContainsKey("consume_queue")){
				var queue_obj = dictionary["consume_queue"].ToSimpleDictionary();
				if(queue_obj != null){
					foreach (var status in queue_obj) {
						var status_code = status.Value.ToString();

						if(status_code == "2000"){
							this.ConsumeQueue(status.Key);
						}else{
							Debug.Log(String.Format("QueueError : {0} , {1}",status_code,status.Key));
							bQueueError = true;
						}
					}
					if(bQueueError) {
						this.DeleteQueue();
					}
				}
			}
		}
#endregion
	}
}
