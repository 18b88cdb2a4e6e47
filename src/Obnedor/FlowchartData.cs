/*
 * Builds the flowchart description for one chapter id from a parsed dictionary: a position grid
 * whose rows each hold exactly COLUMN_NUM cell strings, and a map from key to Chapter node. The
 * constructor fills each part only when its key is present, otherwise leaving an empty list or
 * dictionary. Chapter nodes parse their own fields and, when a flag entry exists, call into
 * DataManager's gameRootData, so that object must be available before construction.
 */
using UnityEngine;
using System.Collections.Generic;
using Obnedor;
using Obnedor.UniLib;

namespace Obnedor
{
	public class FlowchartData
	{
		public const int COLUMN_NUM = 9;
		public int ChapterId { get; private set; }

		public Dictionary<string,Chapter> chapter = new Dictionary<string, Chapter>();
		public List<List<string>> position = new List<List<string>>();

		public FlowchartData(int id,Dictionary<string,object> data)
		{
			ChapterId = id;

			if(data.ContainsKey("position")){
				position = CreatePositionList(data);
			}
			if(data.ContainsKey("chapter")){
				chapter = CreateChapterDic(data);
			}
		}

		private List<List<string>> CreatePositionList(Dictionary<string,object> data){
			List<List<string>> list = new List<List<string>>();
			var rawPosition = data["position"].ToSimpleDictionary();
			foreach (var positionObject in rawPosition.Values) {
				list.Add(CreatePosition(positionObject));
			}
			return list;
		}
		
		private List<string> CreatePosition(object data){
			List<string> list = new List<string>();
			var position = data.ToSimpleDictionary();
			// Cells are read from keys p1 through p9. A missing key yields the literal string
			// "null" rather than a null reference, so every row has COLUMN_NUM entries.
			for(int i=0;i<COLUMN_NUM;i++) {
				var str = "null";
				var posObjectName = string.Format("p{0}",(i+1));
				if(position.ContainsKey(posObjectName)){
					str = position[posObjectName].ToString();
				}
				list.Add(str);
			}
			return list;
		}
		
		private Dictionary<string, Chapter> CreateChapterDic(Dictionary<string, object> data){
			Dictionary<string, Chapter> dic = new Dictionary<string, Chapter>();
			var chapterDic = data["chapter"].ToSimpleDictionary();
			foreach (var obj in chapterDic) {
				var value = obj.Value.ToSimpleDictionary();
				var key = obj.Key;
				dic.Add(key , new Chapter(value));
			}
			return dic;
		}

		public class Chapter {
			public Chapter(Dictionary<string, object> data) {
				if (data.ContainsKey("nontitle")) {
				    nontitle = data["nontitle"].ToString();
				}
				if (data.ContainsKey("title")) {
				    title = data["title"].ToString();
				}
				if (data.ContainsKey("noread")) {
				    noread = data["noread"].ToString();
				}
				if (data.ContainsKey("chapter")) {
				    chapter = data["chapter"].ToInt();
				}
				if (data.ContainsKey("paragraph")) {
				    paragraph = data["paragraph"].ToInt();
				}
				if (data.ContainsKey("filename")) {
				    filename = data["filename"].ToString();
				}
				if (data.ContainsKey("page")) {
				    page = data["page"].ToInt();
				}
				if (data.ContainsKey("flag")) {
					var rawFlags = data["flag"].ToSimpleDictionary();
					// The foreach casts each value to string, so a non-string entry throws
					// InvalidCastException.
					foreach (string flagStr in rawFlags.Values) {
						flagArray.Add(flagStr);
					}
					var dataManager = DataManager.GetDataManager();
					var gameRootData = dataManager.gameRootData;
					// flagArray keeps the raw flag strings, while flag stores whatever
					// GetFlagExistsNum returns for the same raw value; it stays -1 when no flag
					// key exists.
					flag = gameRootData.GetFlagExistsNum(data["flag"]);
				}

				if (data.ContainsKey("o_flg")) {
				    var rawOFlgs = data["o_flg"].ToSimpleDictionary();
					foreach (string oFlgStr in rawOFlgs.Values) {
						// Each o_flg entry becomes true only when it parses to the integer 1; any
						// other value gives false.
						oFlg.Add(oFlgStr.ToInt() == 1);
					}
				}
				if(data.ContainsKey("line")){
					var rawLines = data["line"].ToSimpleDictionary();
					foreach (string textLine in rawLines.Values) {
						line.Add(textLine);
					}
				}
				// Only the link0 key is read into link.
				if(data.ContainsKey("link0")){
					var rawLinks = data["link0"].ToSimpleDictionary();
					foreach (string linkStr in rawLinks.Values) {
						link.Add(linkStr);
					}
				}
				if(data.ContainsKey("overlap")){
					overlap =  data["overlap"].ToInt();
				}
                if(data.ContainsKey("dummy_flag")){
                    dummyFlag = data["dummy_flag"].ToString();
                }
			}

			/// <summary>
			/// The value -1 marks chapter, paragraph, page and flag as unset when their keys are
			/// absent; overlap instead defaults to 0.
			/// </summary>
			public int chapter = -1;
			public int paragraph = -1;
			public string nontitle;
			public string title;
			public string noread;
			public string filename;
			public int page = -1;
			public int flag = -1;
			public List<string> flagArray = new List<string>();
			public List<bool> oFlg = new List<bool>();
			public List<string> line = new List<string>();
			public List<string> link = new List<string>();
			public int overlap;
            public string dummyFlag;
		}
	}
}
