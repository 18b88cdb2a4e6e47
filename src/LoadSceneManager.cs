/*
 * Shows the load screen. Start copies the five continue-data slots, stamps each with its slot
 * number and creates one frame per slot under the grid. Back returns to the scene stored under
 * SceneFrom, defaulting to MainMenu, and clears that value, stopping BGM first when the target is
 * GameMain.
 */
using UnityEngine;

using System.Collections.Generic;

using Obnedor;
using Obnedor.UniLib;

using System.Security.Cryptography;

public class LoadSceneManager : MainMenuSceneBase {

	private const string FRAME_PREFAB_PATH = "Prefabs/MainMenu/Load/MainMenuLoadFrame";
	private const int SAVESLOTNUM = 5;
	[SerializeField]
	private UIGrid grid;
	[SerializeField]
	AudioClip selectSe;

	private List<MainMenuLoadFrame> lists = new List<MainMenuLoadFrame>();

	Obnedor.DataManager dataManager;
	
	protected override void Start () {

		dataManager = Obnedor.DataManager.GetDataManager();
		
		base.Start ();

		List<Obnedor.ContinueData> sorted = new List<Obnedor.ContinueData>();
		for (int i = 0; i < SAVESLOTNUM; i++) {
			var wkdata = dataManager.continueData[i];
			// Stamps the slot index onto the data before it is handed to its frame.
			wkdata.no = i;
			sorted.Add(wkdata);
		}

		CreateList( sorted );
	}

	protected override void OnBack() {
		base.OnBack();

		// 戻り先確認
		string next = "MainMenu";
		if ( ( dataManager.nextSceneParam.ContainsKey( "SceneFrom" ) ) && ( dataManager.nextSceneParam[ "SceneFrom" ].ToString().Length > 0 ) ) {
			next = dataManager.nextSceneParam[ "SceneFrom" ].ToString();
		}
		// Cleared so that a later visit without SceneFrom set falls back to MainMenu.
		dataManager.nextSceneParam["SceneFrom"] = string.Empty;
		if( next == "GameMain" ) {
			StopBGM( );
		}
		SceneChange( next, FadeManager.FadeType.Normal );

	}

	/*
	 * サポートサイトオープン
	 */
	public void OnHelpButton(){
		OpenWebPage.SaveloadSite( );
	}

	
	/**
	 * リスト作成
	 */
	private void CreateList(List<Obnedor.ContinueData> continueData) {
		foreach( var data in continueData ){
			lists.Add( CreateFrame( data ) );
		}
		// Called once after all frames are added, so the grid lays them out together.
		grid.Reposition( );
	}

	/**
	 * フレーム作成
	 */
	private MainMenuLoadFrame CreateFrame( Obnedor.ContinueData continueData ) {
		var frame = ObnedorTools.CreateFromResourcePrefabInParent<MainMenuLoadFrame>( FRAME_PREFAB_PATH, grid.gameObject );
		frame.ContinueData = continueData;
		return frame;
	}
	
	private void StopBGM(){
		var bgmManager      = commonManager.bgmManager;
				
		bgmManager.StopBGM(false);
	}
	
	/// <summary>
	/// Plays selectSe only when the Sound option in the system save data is on.
	/// </summary>
	public void StartSE() {
		var dataManager      = Obnedor.DataManager.GetDataManager();
		var saveData = dataManager.systemSaveData;
		if( saveData.Sound ){
			var commonManager        = CommonManager.GetInstance();
			var seManager            = commonManager.seManager;
			seManager.PlaySE(selectSe);
		}
	}
	
}
