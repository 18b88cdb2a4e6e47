/*
 * Debug screen that lets a tester view and change story flow flags, feather counts, and account
 * and save state, then leave through a server reload. Start must run first: it caches the
 * DataManager that every handler uses, and it builds a chapter-to-scenario map from the flat flag
 * table. The chapter popup refills the scenario popup from that map, and the set and clear buttons
 * act on whichever scenario is selected. Each chapter-clear button sets a batch of flags. The
 * remaining buttons reset server or local state, mostly behind confirmation popups.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Obnedor;
using Obnedor.UniLib;
using System;


/// <summary>
/// デバッグシーンの処理
/// </summary>
public class DebugSceneManager : AliceSceneBase
{
	[SerializeField]
	private GameObject appliListButton;

	/// <summary>
	/// チャプターのポップアップリスト
	/// </summary>
	[SerializeField]
	private UIPopupList ChapterPopupList;
	/// <summary>
	/// シナリオのポップアップリスト
	/// </summary>
	[SerializeField]
	private UIPopupList ScenarioPopupList;


	/// <summary>
	/// 手持ちの羽数のテキスト
	/// </summary>
	[SerializeField]
	private UILabel PocketFeatherNum;
	
	/// <summary>
	/// 在庫の羽のテキスト
	/// </summary>
	[SerializeField]
	private UILabel StockFeatherNum;
    
    /// <summary>
    /// Stays null until Start fetches it. Every flag and feather handler dereferences it, so none
    /// of them can run before Start.
    /// </summary>
    private DataManager datamanager = null;
	
	/// <summary>
	/// チャプター/シナリオのフラグ
	/// </summary>
    private Dictionary<string, List<string>> scenarioList = new Dictionary<string, List<string>>();

	/// <summary>
	/// ローカルで持っているフラグ
	/// </summary>
	string[] scenarioFileList = {
                 "scp0$clear_cp01", //0章クリア
                 "scp0$clear_cp02", //1章クリア
                 "scp0$clear_cp03", //2章クリア
                 "scp0$clear_cp04", //3章クリア
                 "scp0$clear_cp05", //4章クリア
                 "scp0$clear_cp06", //5章クリア
                 "scp0$clear_cp07", //6章クリア
                 "scp0$clear_cp08", //7章クリア

                 "scp0$badend_01", //バッドエンド1
                 "scp0$badend_02", //バッドエンド2
                 "scp0$badend_03", //バッドエンド3
                 "scp0$badend_04", //バッドエンド4
                 "scp0$badend_05", //バッドエンド5
                 "scp0$badend_06", //バッドエンド6
                 "scp0$badend_07", //バッドエンド7
                 "scp0$badend_08", //バッドエンド8
                 "scp0$badend_09", //バッドエンド9
                 "scp0$badend_10", //バッドエンド10

                 "scp0$trueend_01", //トゥルーエンド1
                 "scp0$trueend_02", //トゥルーエンド2
                 "scp0$trueend_03", //トゥルーエンド3
                 "scp0$trueend_04", //トゥルーエンド4
                 "scp0$trueend_05", //トゥルーエンド5
                 
                 "scp0$kusanonewall01", //草乃ルートの1
                 "scp0$kusanonewall02", //草乃ルートの2
                 "scp0$kusanonewall03", //草乃ルートの3
                 "scp0$kusanonewall04", //草乃ルートの4
                 "scp0$kusanonewall05", //草乃ルートの5

                 //1章
                 "scp1$ps_cp1/1001",
                 "scp1$ps_cp1/1001-s1",
                 "scp1$ps_cp1/1001-s2",
                 "scp1$ps_cp1/1002",
                 "scp1$ps_cp1/1003",
                 "scp1$ps_cp1/1005",
                 "scp1$ps_cp1/1007",
                 "scp1$ps_cp1/1007-s1",
                 "scp1$ps_cp1/1007-s2",

                 "scp1$ps_cp1/1007-x1",

                 "scp1$ps_cp1/1007-s2-01-s1",
                 "scp1$ps_cp1/1007-s2-01-s2",
                 "scp1$ps_cp1/1007-a",
                 "scp1$ps_cp1/1008",
                 "scp1$ps_cp1/1008-s1",
                 "scp1$ps_cp1/1008-s2",

                 "scp1$ps_cp1/1007-x1-2",
                 "scp1$ps_cp1/1008-b",

                 "scp1$ps_cp1/1009",
                 "scp1$ps_cp1/1010",
                 "scp1$ps_cp1/1012",
                 "scp1$ps_cp1/1013",
                 "scp1$ps_cp1/1013-s1",
                 "scp1$ps_cp1/1013-s2",
                 "scp1$ps_cp1/1014",
                 "scp1$ps_cp1/1015",
                 "scp1$ps_cp1/1015-s1",
                 "scp1$ps_cp1/1015-s2",

                 //2章
                 "scp2$ps_cp2/2001",
                 "scp2$ps_cp2/2002",
                 "scp2$ps_cp2/2002-s1",
                 "scp2$ps_cp2/2002-s2",
                 "scp2$ps_cp2/2002-s3",

                 "scp2$ps_cp2/2002-s2-01",

                 "scp2$ps_cp2/2002-s1-s1",
                 "scp2$ps_cp2/2002-s1-s2",

                 "scp2$ps_cp2/2002-s2-02",
                 "scp2$ps_cp2/2003",
                 "scp2$ps_cp2/2003-s1",
                 "scp2$ps_cp2/2003-s2",
                 "scp2$ps_cp2/2003-s3",
                 "scp2$ps_cp2/2003-s4",
                 "scp2$ps_cp2/2004",
                 "scp2$ps_cp2/2005",
                 "scp2$ps_cp2/2005-s1",
                 "scp2$ps_cp2/2005-s2",

                 "scp2$ps_cp2/2005-s2-01",

                 "scp2$ps_cp2/2006",
                 "scp2$ps_cp2/2006-s1",
                 "scp2$ps_cp2/2006-s2",

                 "scp2$ps_cp2/2006-s1-01-s1",
                 "scp2$ps_cp2/2006-s1-01-s2",

                 "scp2$ps_cp2/2006-s2-01",
                 "scp2$ps_cp2/2007",
                 "scp2$ps_cp2/2007-s2",
                 "scp2$ps_cp2/2007-s1",

                 "scp2$ps_cp2/2007-x",
                 
                 "scp2$ps_cp2/2008",

                 "scp2$ps_cp2/2008-01",

                 "scp2$ps_cp2/2009",
                 "scp2$ps_cp2/2010",
                 "scp2$ps_cp2/2011",

                 "scp2$ps_cp2/2012",

                 //3章
                 "scp3$ps_cp3/3001",
                 "scp3$ps_cp3/3001-s1",
                 "scp3$ps_cp3/3001-s2",
                 "scp3$ps_cp3/3002-s1",
                 "scp3$ps_cp3/3002-s2",
                 "scp3$ps_cp3/3003",
                 "scp3$ps_cp3/3004-s1",
                 "scp3$ps_cp3/3004-s2",
                 "scp3$ps_cp3/3005",
                 "scp3$ps_cp3/3006",
                 "scp3$ps_cp3/3006-s1",
                 "scp3$ps_cp3/3006-s2",

                 //4章
                 "scp4$ps_cp4/4001",
                 "scp4$ps_cp4/4002",
                 "scp4$ps_cp4/4003",

                 "scp4$ps_cp4/4003-s1",
                 "scp4$ps_cp4/4003-s2",

                 "scp4$ps_cp4/4003-s3",
                 "scp4$ps_cp4/4003-s3-s1",
                 "scp4$ps_cp4/4003-s3-s2",
                 "scp4$ps_cp4/4004",
                 "scp4$ps_cp4/4005",
                 "scp4$ps_cp4/4006",
                 "scp4$ps_cp4/4006-s1",
                 "scp4$ps_cp4/4006-s2",

                 "scp4$ps_cp4/4007-s1",
                 "scp4$ps_cp4/4007-s2",

                 "scp4$ps_cp4/4008",

                 //5章
                 "scp5$ps_cp5/5001",

                 "scp5$ps_cp5/5002-s1",
                 "scp5$ps_cp5/5002-s2",
                 "scp5$ps_cp5/5002-a01",
                 "scp5$ps_cp5/5002-b01",

                 "scp5$ps_cp5/5002-s2-01",

                 "scp5$ps_cp5/5002-a02",
                 "scp5$ps_cp5/5002-b02",

                 "scp5$ps_cp5/5002-s2-03",
                 "scp5$ps_cp5/5002-a03",

                 "scp5$ps_cp5/5002-s1-x",

                 "scp5$ps_cp5/5003",
                 "scp5$ps_cp5/5003-s1",
                 "scp5$ps_cp5/5003-s2",

                 "scp5$ps_cp5/5003-s1-s1",
                 "scp5$ps_cp5/5003-s1-s2",

                 "scp5$ps_cp5/5005",
                 "scp5$ps_cp5/5005-s1",
                 "scp5$ps_cp5/5005-s2",

                 "scp5$ps_cp5/5005-s2-s2",
                 "scp5$ps_cp5/5005-m02",
                 "scp5$ps_cp5/5005-m03",

                 "scp5$ps_cp5/5005-s2-s1",
                 "scp5$ps_cp5/5005-m04",
                 
                 "scp5$ps_cp5/5005-x",
                 "scp5$ps_cp5/5005-x2",
                 "scp5$ps_cp5/5005-x3",
                 "scp5$ps_cp5/5005-x4",

                 "scp5$ps_cp5/5007",
                 "scp5$ps_cp5/5008",

                 "scp5$ps_cp5/5009-s1",
                 "scp5$ps_cp5/5009-s2",

                 "scp5$ps_cp5/5009-s2-s1",
                 "scp5$ps_cp5/5009-s2-s2",

                 "scp5$ps_cp5/5009-s2-s2-01",

                 "scp5$ps_cp5/5010",

                 //6章
                 "scp6$ps_cp6/6001",
                 "scp6$ps_cp6/6003",
                 "scp6$ps_cp6/6005",
                 "scp6$ps_cp6/6006",
                 "scp6$ps_cp6/6007",
                 "scp6$ps_cp6/6008",
                 "scp6$ps_cp6/6010",

                 //7章
                 "scp7$ps_cp7/7001",
                 "scp7$ps_cp7/7002-s2",
                 "scp7$ps_cp7/7002-s1",
                 "scp7$ps_cp7/7003",
                 "scp7$ps_cp7/7005",
                 "scp7$ps_cp7/7006-s1",
                 "scp7$ps_cp7/7006-s2",
                 "scp7$ps_cp7/7007",
                 "scp7$ps_cp7/7009",
                 "scp7$ps_cp7/7009-s1",
                 "scp7$ps_cp7/7009-s2",
                 "scp7$ps_cp7/7010",
                   "scp7$ps_cp7/7011",
                 "scp7$ps_cp7/7012",
                 "scp7$ps_cp7/7013",
                 "scp7$ps_cp7/7014",
                 "scp7$ps_cp7/7014-s1",
                 "scp7$ps_cp7/7014-s2",

                 //8章
                 "scp8$ps_cp8/8001",
                 "scp8$ps_cp8/8001-s1",
                 "scp8$ps_cp8/8001-s2",
                 "scp8$ps_cp8/8002",
                 "scp8$ps_cp8/8001-s2-s1",
                 "scp8$ps_cp8/8001-s2-s2",
                 "scp8$ps_cp8/8002-s1",
                 "scp8$ps_cp8/8002-s2",
                 "scp8$ps_cp8/8002-s1-01",
                 "scp8$ps_cp8/8003",
                 "scp8$ps_cp8/8004",

                 //8章END
                 "scp8$ps_cp8/end_01",
                 "scp8$ps_cp8/end_02",
                 "scp8$ps_cp8/end_03",
                 "scp8$ps_cp8/end_04",
                 "scp8$ps_cp8/end_05",
    };

	/// <summary>
	/// Builds scenarioList by grouping scenarioFileList entries by the chapter number that sits
	/// between "scp" and '$', then fills both feather labels.
	/// </summary>
	private void Start()
    {
        datamanager = DataManager.GetDataManager();

		// Starts from an empty map, replacing the instance created by the field initializer.
		scenarioList = new Dictionary<string, List<string>>();

		// Worked example: "scp1$ps_cp1/1001" has "scp" removed to give "1$ps_cp1/1001". Splitting
		// on '$' then gives key "1" and value "ps_cp1/1001". "scp0$badend_01" gives key "0" and
		// value "badend_01". Every entry must contain a '$', or reading sRes[1] throws.
		foreach(string sTmp in scenarioFileList){
		
			//CP番号で区切る
			string[] sRes = sTmp.Replace("scp", string.Empty).Split('$');

			//リストがなければ追加
			if (!scenarioList.ContainsKey(sRes[0]) || scenarioList[sRes[0]] == null)
			{
				// A list is created only when its first entry arrives, so no chapter key ever maps
				// to an empty list.
				scenarioList[sRes[0]] = new List<string>();
			}

			string sKey = sRes[1];

			// Entries keep the table's order and are not de-duplicated, so the scenario popup
			// shows them exactly in table order, which is not sorted (for example "1007-x1" comes
			// before "1007-s2-01-s1").
			scenarioList[sRes[0]].Add(sKey);
		}

		// The counts are read once here. Afterwards they change on screen only through the two
		// refresh handlers below.
		PocketFeatherNum.text = datamanager.limiterItems.FeatherNum + "枚";
		StockFeatherNum.text = datamanager.limiterItems.StockFeatherNum + "枚";
	}

    /// <summary>
    /// 更新処理
    /// </summary>
    private void Update() {
    }

    /// <summary>
    /// Does not change scene directly. The exit goes through SendMainStatus, which reloads server
    /// state into DataManager before moving to Title.
    /// </summary>
    public void OnRetuenButton()
    {
		SendMainStatus();
    }

	/// <summary>
	/// Only re-reads FeatherNum into the label; nothing here changes the count. The label therefore
	/// changes only if the value was updated before this call.
	/// </summary>
	public void OnPocketFeatherAdd()
	{
		PocketFeatherNum.text = datamanager.limiterItems.FeatherNum + "枚";
	}

	/// <summary>
	/// Same as the pocket refresh, but for StockFeatherNum; it shows a value and does not add to
	/// it.
	/// </summary>
	public void OnStockWingAdd()
	{
		StockFeatherNum.text = datamanager.limiterItems.StockFeatherNum + "枚";
	}

	/// <summary>
	/// チャプターが切り替わったとき
	/// </summary>
	public void OnChangeChapter()
	{
		// Popup values such as "cp5" become "5" once "cp" is removed, which matches the keys built
		// in Start. A value with no matching key leaves the scenario popup unchanged.
		string sKey = ChapterPopupList.value.Replace("cp", string.Empty);
		if(scenarioList != null && scenarioList.ContainsKey(sKey)){
			ScenarioPopupList.items = scenarioList[sKey];
			// Selects the first scenario of the chapter. items[0] always exists because Start
			// never stores an empty list.
			ScenarioPopupList.value = ScenarioPopupList.items[0];
		}
	}

	/// <summary>
	/// フラグを立てる
	/// </summary>
	public void OnFlgSet()
	{
		// The selected popup text is used as the key as-is, for example "ps_cp1/1001", or
		// "clear_cp01" for chapter 0 entries. The one-argument overload is used, unlike the
		// chapter-clear buttons, which pass "1" for their clear keys.
		string sFlgKey = ScenarioPopupList.value;

        datamanager.gameRootData.DebugSetFlowFlg(sFlgKey);
    }

	/// <summary>
	/// フラグを折る
	/// </summary>
	public void OnFlgClear()
	{
		// Clears whatever key is selected in the scenario popup, the exact counterpart of
		// OnFlgSet.
		string sFlgKey = ScenarioPopupList.value;

        datamanager.gameRootData.DebugClearFlowFlg(sFlgKey);
    }

    /// <summary>
    /// フェザー関連のコントローラのゲームフラグを全消ししたい時に押すボタン
    /// </summary>
	public void OnFeatherAllResetButton()
	{
		//フェザーの残り回数を全部消し去りたいときにここを押すそうな
        datamanager.gameRootData.DebugClearAllCpapterControllerFlg();
    }

    /// <summary>
    /// シナリオフラグを全消ししたい時に押すボタン
    /// </summary>
	public void OnCPAllResetButton()
	{
		//ストーリーを最初からやる分にはとりあえずこれ押しとけ
        datamanager.gameRootData.DebugClearAllFlowFlg();
    }

	/// <summary>
	/// 第1章をクリア
	/// </summary>
	public void OnCP1ClearButton()
	{
		// The clear key is written separately with the explicit value "1", while the path flags
		// below use the one-argument overload. The list contains keys that are absent from
		// scenarioFileList, such as "ps_cp1/0000", "ps_cp1/1004" and "ps_cp1/last". Clearing a
		// chapter therefore sets more flags than the single-flag popup can reach.
		string sCpKey = "clear_cp01";
		string[] sFlgKeys = {
            "ps_cp1/0000",

            "ps_cp1/1001",
                "ps_cp1/1001-s1",
                    "ps_cp1/1001-s2",

            "ps_cp1/1002",

                "ps_cp1/1003",
                    "ps_cp1/1004",

                "ps_cp1/1005",
                    "ps_cp1/1006",

                "ps_cp1/1007",
                    "ps_cp1/1007-a",
                "ps_cp1/1007-s1",
                 "ps_cp1/1007-s1-01",
                    "ps_cp1/1007-s2",
                        "ps_cp1/1007-s2-01",
                        "ps_cp1/1007-s2-01-s1",
                        "ps_cp1/1007-s2-01-s2",

                "ps_cp1/1007-x1",
                    "ps_cp1/1007-x1-2",
    

            "ps_cp1/1008",
                "ps_cp1/1008-b",
                    "ps_cp1/1008-b-01",
                "ps_cp1/1008-s1",
                    "ps_cp1/1008-s2",

				"ps_cp1/1009",
           
				"ps_cp1/1010",  
				"ps_cp1/1011",

				"ps_cp1/1012",

				"ps_cp1/1013",
					"ps_cp1/1013-s1",
						"ps_cp1/1013-s2",

				"ps_cp1/1014",
				  
				"ps_cp1/1015",
					"ps_cp1/1015-s1",
						"ps_cp1/1015-s2",

			"ps_cp1/last"
		};

		// The chapter clear key is written before any path flag.
		datamanager.gameRootData.DebugSetFlowFlg(sCpKey, "1");


		// Flags are set one call at a time in array order. A key listed twice would just be set
		// again.
		for(int i = 0; i < sFlgKeys.Length; i++){
			datamanager.gameRootData.DebugSetFlowFlg(sFlgKeys[i]);
		}
	}

	/// <summary>
	/// 第2章をクリア
	/// </summary>
	public void OnCP2ClearButton()
	{
		// Same pattern as chapter 1. Keys such as "ps_cp2/2003-sel", "ps_cp2/2005-s2-02" and
		// "ps_cp2/2013" exist only here and not in the popup table.
		string sCpKey = "clear_cp02";
		string[] sFlgKeys = {
			"ps_cp2/2001",
			"ps_cp2/2002",
			"ps_cp2/2002-s1",
                "ps_cp2/2002-s1-s1",
                "ps_cp2/2002-s1-s2",

			"ps_cp2/2002-s2",
				"ps_cp2/2002-s2-01",
                "ps_cp2/2002-s2-02",
			"ps_cp2/2002-s3",
			"ps_cp2/2003",
				"ps_cp2/2003-s1",
				"ps_cp2/2003-s2",
				"ps_cp2/2003-s3",
				"ps_cp2/2003-s4",

			"ps_cp2/2003-sel",

			"ps_cp2/2004",
			"ps_cp2/2005",
				"ps_cp2/2005-s1",
				"ps_cp2/2005-s2",

				"ps_cp2/2005-s2-01",
                "ps_cp2/2005-s2-02",
            "ps_cp2/2006",
				"ps_cp2/2006-s1",


                "ps_cp2/2006-s1-01",
                "ps_cp2/2006-s1-01-s1",
                "ps_cp2/2006-s1-01-s2",

				"ps_cp2/2006-s2",
                "ps_cp2/2006-s2-01",

                "ps_cp2/2006-s2-02",

			"ps_cp2/2007",
					"ps_cp2/2007-s2",
					"ps_cp2/2007-s1",
					"ps_cp2/2007-x",
			"ps_cp2/2008",

                "ps_cp2/2008-01",
			"ps_cp2/2009",
			"ps_cp2/2010",
			"ps_cp2/2011",
			"ps_cp2/2012",

            //3章へ
            "ps_cp2/2013"
		};
		
		// Writes the chapter 2 clear key with value "1" before the path flags.
		datamanager.gameRootData.DebugSetFlowFlg(sCpKey, "1");


		for(int i = 0; i < sFlgKeys.Length; i++){
			datamanager.gameRootData.DebugSetFlowFlg(sFlgKeys[i]);
		}

	}

	/// <summary>
	/// 第3章をクリア
	/// </summary>
	public void OnCP3ClearButton()
	{
		// The chapter 3 list begins with "ps_cp3/03-last" and ends with the "be_" and "el_" keys.
		// None of these appear in scenarioFileList.
		string sCpKey = "clear_cp03";
		string[] sFlgKeys = {
			"ps_cp3/03-last",


			"ps_cp3/3001",
				"ps_cp3/3001-s1",
				"ps_cp3/3001-s2",
			"ps_cp3/3002",
				"ps_cp3/3002-s1",
                "ps_cp3/3002-s1-01",
				"ps_cp3/3002-s2",
                    "ps_cp3/3002-s2-01",
			"ps_cp3/3003",
			"ps_cp3/3004",
				"ps_cp3/3004-s1",
				"ps_cp3/3004-s2",
			"ps_cp3/3005",
			"ps_cp3/3006",
				"ps_cp3/3006-s1",
                "ps_cp3/3006-s1-01",
				"ps_cp3/3006-s2",

            //4章へ
			"ps_cp3/be_01",
			"ps_cp3/be_01_a",
			"ps_cp3/el_01",

		};


		// The chapter 3 clear key is written first, then every key in sFlgKeys follows.
		datamanager.gameRootData.DebugSetFlowFlg(sCpKey, "1");


		for(int i = 0; i < sFlgKeys.Length; i++){
			datamanager.gameRootData.DebugSetFlowFlg(sFlgKeys[i]);
		}
	}

	/// <summary>
	/// 第4章をクリア
	/// </summary>
	public void OnCP4ClearButton()
	{
		// Chapter 4 follows the same pattern. "ps_cp4/4003-sel", "ps_cp4/4007" and "ps_cp4/4009"
		// appear only in this list.
		string sCpKey = "clear_cp04";
		string[] sFlgKeys = {
			"ps_cp4/04-last",


			"ps_cp4/4001",
			"ps_cp4/4002",
			"ps_cp4/4003",
				"ps_cp4/4003-s1",
				"ps_cp4/4003-s2",

    			"ps_cp4/4003-s3",
                	"ps_cp4/4003-s3-s1",
                	"ps_cp4/4003-s3-s2",
                	"ps_cp4/4003-sel",

			"ps_cp4/4004",
			"ps_cp4/4005",
			"ps_cp4/4006",
				"ps_cp4/4006-s1",
				"ps_cp4/4006-s2",
			"ps_cp4/4007",
			"ps_cp4/4007-s1",
				"ps_cp4/4007-s2",

			"ps_cp4/4008",
            "ps_cp4/4009",

            //5章へ
			"ps_cp4/be_02",
			"ps_cp4/be_02_a",
			"ps_cp4/el_02",
		};

		// Writes the chapter 4 clear key with value "1"; the array loop follows.
		datamanager.gameRootData.DebugSetFlowFlg(sCpKey , "1");


		for(int i = 0; i < sFlgKeys.Length; i++){
			datamanager.gameRootData.DebugSetFlowFlg(sFlgKeys[i]);
		}
	}

	/// <summary>
	/// 第5章をクリア
	/// </summary>
	public void OnCP5ClearButton()
	{
		// The chapter 5 list covers the a/b, s1/s2, m and x variants in one batch, so every branch
		// of the chapter is marked at once, not just one path.
		string sCpKey = "clear_cp05";
		string[] sFlgKeys = {
			"ps_cp5/5001",
			"ps_cp5/5002",
				"ps_cp5/5002-a01",
				"ps_cp5/5002-a02",
				"ps_cp5/5002-a03",

				"ps_cp5/5002-b01",
				"ps_cp5/5002-b02",

				"ps_cp5/5002-s1",
				"ps_cp5/5002-s1-x",

				"ps_cp5/5002-s2",
					"ps_cp5/5002-s2-01",
					"ps_cp5/5002-s2-02",
					"ps_cp5/5002-s2-03",
					"ps_cp5/5002-s2-04",
			"ps_cp5/5003",
				"ps_cp5/5003-s1",
					"ps_cp5/5003-s1-s1",
					"ps_cp5/5003-s1-s2",
				"ps_cp5/5003-s2",

			"ps_cp5/5004",

			"ps_cp5/5005",
				"ps_cp5/5005-s1",
				"ps_cp5/5005-s2",
					"ps_cp5/5005-s2-s1",
					"ps_cp5/5005-s2-s2",
					"ps_cp5/5005-m02",
					"ps_cp5/5005-m03",
					"ps_cp5/5005-m04",

				"ps_cp5/5005-x",
				"ps_cp5/5005-x2",
				"ps_cp5/5005-x3",
				"ps_cp5/5005-x4",
			"ps_cp5/5006",
			"ps_cp5/5007",
			"ps_cp5/5008",
			"ps_cp5/5009",
				"ps_cp5/5009-s1",
				"ps_cp5/5009-s2",
					"ps_cp5/5009-s2-s1",
                        "ps_cp5/5009-s2-s1-01",
					"ps_cp5/5009-s2-s2",
						"ps_cp5/5009-s2-s2-01",
                        "ps_cp5/5009-s2-s2-02",
			"ps_cp5/5010",
			
            //6章へ
			"ps_cp5/be_03-04",
			"ps_cp5/be_03-04_a",
			"ps_cp5/be_05",
			"ps_cp5/be_05_a",
			"ps_cp5/be_06",
			"ps_cp5/be_06_a",
			"ps_cp5/el_03",
			"ps_cp5/el_04",
			"ps_cp5/el_05",
			"ps_cp5/el_06",
		};


		// Writes the chapter 5 clear key with value "1" before its path flags.
		datamanager.gameRootData.DebugSetFlowFlg(sCpKey, "1");


		for(int i = 0; i < sFlgKeys.Length; i++){
			datamanager.gameRootData.DebugSetFlowFlg(sFlgKeys[i]);
		}
	}

	/// <summary>
	/// 第6章をクリア
	/// </summary>
	public void OnCP6ClearButton()
	{
		// Chapter 6 has only numbered scenes. The even numbers set here (6002, 6004, 6009) are not
		// offered in the popup table.
		string sCpKey = "clear_cp06";
		string[] sFlgKeys = {
			"ps_cp6/6001",
			"ps_cp6/6002",
			"ps_cp6/6003",
			"ps_cp6/6004",
			"ps_cp6/6005",
			"ps_cp6/6006",
			"ps_cp6/6007",
			"ps_cp6/6008",
			"ps_cp6/6009",
			"ps_cp6/6010",

		};


		// Writes the chapter 6 clear key with value "1" before the scene flags.
		datamanager.gameRootData.DebugSetFlowFlg(sCpKey, "1");


		for(int i = 0; i < sFlgKeys.Length; i++){
			datamanager.gameRootData.DebugSetFlowFlg(sFlgKeys[i]);
		}
	}

	/// <summary>
	/// 第7章をクリア
	/// </summary>
	public void OnCP7ClearButton()
	{
		// Chapter 7 adds "ps_cp7/07-last" and "ps_cp7/7006-sel" alongside the numbered scenes and
		// the "be_" and "el_" keys.
		string sCpKey = "clear_cp07";
		string[] sFlgKeys = {

            "ps_cp7/07-last",
			"ps_cp7/7001",
			"ps_cp7/7002",
            	"ps_cp7/7002-s2",
				"ps_cp7/7002-s1",
			"ps_cp7/7003",
			"ps_cp7/7004",
			"ps_cp7/7005",
            "ps_cp7/7006",
			"ps_cp7/7006-s1",
			"ps_cp7/7006-s2",
            "ps_cp7/7006-sel",
			"ps_cp7/7007",
			"ps_cp7/7008",
			"ps_cp7/7009",
				"ps_cp7/7009-s1",
				"ps_cp7/7009-s2",
			"ps_cp7/7010",
			"ps_cp7/7011",
			"ps_cp7/7012",
			"ps_cp7/7013",
			"ps_cp7/7014",
				"ps_cp7/7014-s1",
				"ps_cp7/7014-s2",

            //8章へ
			"ps_cp7/be_07",
			"ps_cp7/be_07_a",
			"ps_cp7/el_07",
		};


		// Writes the chapter 7 clear key with value "1" before the path flags.
		datamanager.gameRootData.DebugSetFlowFlg(sCpKey, "1");


		for(int i = 0; i < sFlgKeys.Length; i++){
			datamanager.gameRootData.DebugSetFlowFlg(sFlgKeys[i]);
		}
	}

	/// <summary>
	/// 第8章をクリア
	/// </summary>
	public void OnCP8ClearButton()
	{
		// Chapter 8 also sets the "8003_f-" series, the credit key and all five "end_" keys with
		// their "-01" variants.
		string sCpKey = "clear_cp08";
		string[] sFlgKeys = {
			"ps_cp8/8001",
				"ps_cp8/8001-s1",
				"ps_cp8/8001-s2",
					"ps_cp8/8001-s2-s1",
					"ps_cp8/8001-s2-s2",
			"ps_cp8/8002",
				"ps_cp8/8002-s1",
                "ps_cp8/8002-s1-01",
				"ps_cp8/8002-s2",
			"ps_cp8/8003",
            "ps_cp8/8003_f-1",
            "ps_cp8/8003_f-2",
            "ps_cp8/8003_f-3",
            "ps_cp8/8003_f-4",
            "ps_cp8/8003_f-5",
			"ps_cp8/8004",

			"ps_cp8/be_08-09",
			"ps_cp8/be_08-09_a",
			"ps_cp8/be_10",
			"ps_cp8/be_10_a",
			"ps_cp8/credit",
			"ps_cp8/el_08",
			"ps_cp8/el_09",
			"ps_cp8/el_10",

				"ps_cp8/end_01",
				"ps_cp8/end_02",
				"ps_cp8/end_03",
				"ps_cp8/end_04",
                "ps_cp8/end_04-01",
				"ps_cp8/end_05",
                "ps_cp8/end_05-01",

		};


		// Writes the chapter 8 clear key with value "1" before its flags.
		datamanager.gameRootData.DebugSetFlowFlg(sCpKey, "1");


		for(int i = 0; i < sFlgKeys.Length; i++){
			datamanager.gameRootData.DebugSetFlowFlg(sFlgKeys[i]);
		}
	}

	/// <summary>
	/// 第9章をクリア
	/// </summary>
	public void OnCP9ClearButton()
	{
		// Unlike chapters 1 to 8, chapters 9, 10 and 11 write no "clear_cpNN" key; only their path
		// flags are set.
		string[] sFlgKeys = {
			"ps_cp9/9001",
			"ps_cp9/9002",
			"ps_cp9/9003",
			"ps_cp9/9004",
			"ps_cp9/9005",
		};


		for(int i = 0; i < sFlgKeys.Length; i++){
			datamanager.gameRootData.DebugSetFlowFlg(sFlgKeys[i]);
		}
	}

	/// <summary>
	/// 第10章をクリア
	/// </summary>
	public void OnCP10ClearButton()
	{
		// A single flag, set through the same loop shape as the longer chapters.
		string[] sFlgKeys = { 
			"ps_cp10/10001",
		};


		for(int i = 0; i < sFlgKeys.Length; i++){
			datamanager.gameRootData.DebugSetFlowFlg(sFlgKeys[i]);
		}
	}

    public void OnCP11ClearButton()
    {
        // Eleven consecutively numbered flags, "11001" through "11011".
        string[] sFlgKeys = {
            "ps_cp11/11001",
            "ps_cp11/11002",
            "ps_cp11/11003",
            "ps_cp11/11004",
            "ps_cp11/11005",
            "ps_cp11/11006",
            "ps_cp11/11007",
            "ps_cp11/11008",
            "ps_cp11/11009",
            "ps_cp11/11010",
            "ps_cp11/11011",
        };


        for (int i = 0; i < sFlgKeys.Length; i++)
        {
            datamanager.gameRootData.DebugSetFlowFlg(sFlgKeys[i]);
        }
    }

    /// <summary>
    /// TrueEndを全部観た時のフラグクリ
    /// </summary>
    public void OnEndingClearButton()
	{
		// These keys have no "ps_" prefix and no chapter clear key. They match the chapter "0"
		// entries of scenarioFileList once "scp0$" is removed, so each one can also be set singly
		// from the popups.
		string[] sFlgKeys = {
			"badend_01",
			"badend_02",
			"badend_03",
			"badend_04",
			"badend_05",
			"badend_06",
			"badend_07",
			"badend_08",
			"badend_09",
			"badend_10",

			"trueend_01",
			"trueend_02",
			"trueend_03",
			"trueend_04",
			"trueend_05",
		};


		for(int i = 0; i < sFlgKeys.Length; i++){
			datamanager.gameRootData.DebugSetFlowFlg(sFlgKeys[i]);
		}

	}

	/// <summary>
	/// ハッシュがバグったときに使う
	/// </summary>
	public void OnThrowErrorButton()
	{
		// Throws a bare exception with no message. Nothing in this class catches it, so it leaves
		// the button handler unhandled.
		throw new System.Exception();
	}

	public void OnClearDailyFlag()
	{
		// Server request. The callback builds a single message from the response and shows it in
		// the same popup whether the request succeeded or failed.
		CommunicationUtil.DebugClearDailyFlag( (data) =>
		{
			string msg = string.Empty;
			if ( data.responseCode.isSuccess )
			{
				msg = "日次処理時間のリセットを完了しました" ;
			}
			else
			{
				// On failure the popup shows the response code so the tester can see why the reset
				// did not happen.
				msg = "エラー: " + data.responseCode.code;
			}

			// The popup has an empty title, and only an OK action is configured, which closes it.
			var popup = PopupBase.Create<TwoButtonPopup>();
			popup.SetTexts( string.Empty , msg );
			popup.SetButtonOk( ()=>
			{
				popup.Close();
			});
			popup.Show();
		});
	}

	public void OnCCallOpen()
	{
		// Only turns the flag on; nothing on this screen sets it back to false.
		datamanager.gameRootData.SetCurtaincallFlg(true);
	}

    public void OnResetUUID()
    {
        // Two-step flow: the reset happens only on OK of the first popup. The move to Title then
        // waits for OK on a second popup.
        var popup = PopupBase.Create<TwoButtonPopup>();
        popup.SetTexts("確認", "UUIDをリセットします。プレイ情報などが初期化されますがよろしいですか？");
        popup.SetButtonOk(() =>
        {
            Obnedor.MobaFramework.ResetUUID();
            var popup02 = PopupBase.Create<TwoButtonPopup>();
            popup02.SetTexts("確認", "UUIDをリセットしました。タイトルに戻ります");
            popup02.SetButtonOk(() =>
            {
                SceneChange("Title");
            });
            popup02.Show();
        });
        // No action is attached to cancel, so declining leaves the UUID untouched.
        popup.SetButtonCancel();
        popup.Show();
    }

    /// <summary>
    /// プラットフォームのハンドオーバーコードのクリアを実行
    /// </summary>
    public void OnClearPlatformHandoverCode()
    {
        // The same callback object is passed to both the account pick and the handover clear. If
        // the singleton does not implement the interface, "as" yields null.
        var callback = SingletonBehaviourBase<AndroidGoogleAuthnationCallbackManager>.GetInstance()
                        as IAndroidGoogleAuthnationCallback;
        TwoButtonPopup.ShowDialogOkCancel("確認", "プラットフォームのアカウントに連携した引き継ぎコードを削除します。よろしいですか？",
        () =>
        {
            Debug.Log("execute platform handover code clear");
            // The steps are nested: an account is picked, then that account's handover is cleared,
            // and only in that callback is the local flag reset. None of this starts unless the
            // tester confirms.
            MobaFramework.PickupAccount("accont select", callback, (account) =>
            {
                MobaFramework.ClearAccountHandover(account, callback, (code) =>
                {
                    Debug.Log("callback clear handover code");
                    // The local flag is reset and saved only after the platform clear reports
                    // back. Each line fetches DataManager again instead of using the cached field.
                    DataManager.GetDataManager().systemSaveData.IsPlatformHandoverChecked = false;
                    DataManager.GetDataManager().WriteSaveData();
                    TwoButtonPopup.ShowDialogOk("確認", "引き継ぎコードをクリアしました");
                    Debug.Log("IsPlatformHandoverChecked: " + DataManager.GetDataManager().systemSaveData.IsPlatformHandoverChecked);
                });
            });
        });
    }


	/// <summary>
	/// プラットフォームのハンドオーバーコードクリア状態のフラグのみクリア
	/// </summary>
    public void OnClearPlatformHandoverCodeFlgOnly()
    {
        // Resets only the local flag and saves it; the platform account and its handover code are
        // left untouched.
        TwoButtonPopup.ShowDialogOkCancel("確認", "メインメニューでの引き継ぎ保存ダイアログの表示状態をクリアします。よろしいですか？",
        () =>
        {
			DataManager.GetDataManager().systemSaveData.IsPlatformHandoverChecked = false;
			DataManager.GetDataManager().WriteSaveData();
			TwoButtonPopup.ShowDialogOk("確認", "メインメニューの引き継ぎダイアログの表示状態をクリアしました");
        });
    }

    public void OnClearHandoverInput()
    {
        TwoButtonPopup.ShowDialogOkCancel("確認", "初回引き継ぎダイアログの表示状態を初期化します。よろしいですか？",
        () =>
        {
            // Clearing IsContinueGame and writing the save makes the first-time handover state
            // start over.
            DataManager.GetDataManager().systemSaveData.IsContinueGame = false;
            DataManager.GetDataManager().WriteSaveData();
            TwoButtonPopup.ShowDialogOk("確認", "初回引き継ぎ状態をクリアしました");
        });
    }

    public void OnShowResourceScene()
    {
        // Opens the resource check screen, whose return button leads to the "Debug" scene.
        SceneChange("DebugResourcesScene");
    }

    public void OnShowKusanoneScene()
    {
        // Switches to the separate debug scene named "DebugKusanoneScene".
        SceneChange("DebugKusanoneScene");
    }

    /// <summary>
    /// インジケータ表示しながらMain/status送信
    /// </summary>
    private void SendMainStatus()
    {
        // The indicator is stopped inside the response callback, after either branch has called
        // SceneChange.
        Obnedor.Indicator.Show(90);

        // This catch covers only exceptions thrown while starting the request. Errors inside the
        // callback are handled by the inner try.
        try
        {
			CommunicationUtil.MainStatus((result) =>
			{
				try
				{
					// Response parsing and the DataManager update share one try. Any exception is
					// logged and the scene still changes to Title, so the screen is left either
					// way.
					var mainStatus = new Obnedor.MainStatus(result);
					// Loads the response payload into DataManager, replacing the values that the
					// debug buttons may have changed locally.
					datamanager.ParseJSON(result.data.ToSimpleDictionary());

					SceneChange("Title");
				}
				catch (System.Exception e)
				{
					DeviceConsole.Log("-SH-:Exception " + e);
					SceneChange("Title");
				}

				// Runs after both the success path and the logged-exception path.
				Obnedor.Indicator.Stop();
			}, true);
        }
        catch (Exception)
        {
            //影響が広がる恐れあり！
            PopupUtil.OpenErrorPopup(() =>
            {
                // Retry re-enters this method, showing the indicator again and sending a new
                // request. Each failed start can chain another retry.
                SendMainStatus();
            }, Localization.Get("error_text_network_connection"));
        }
    }
}
