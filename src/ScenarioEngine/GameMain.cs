/*
 * Controls the scenario playback scene. Start may first check downloaded resources on editor or
 * mobile and leave for the Loading or MainMenu scene, directly or through a popup. Otherwise it
 * builds a JSON of root game data and the chosen continue data and initializes the engine. Its
 * completion callback applies text settings, starts the engine with a NightmareParser, restores
 * history and sets the column flag from the current chapter. Handlers such as OnSave and
 * OnExternalCommand carry engine output back into DataManager, where autoSaveFileWrite is passed
 * to the save calls and gates saving history. Other methods serve UI buttons, the BGM fade-out and
 * saving on pause and destroy.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace ScenarioEngine
{
	/// <summary>
	/// ScenarioEngine のテストシーン。
	/// </summary>
	public class GameMain : AliceSceneBase
	{
		[SerializeField] private ScenarioEngine engine;
		[SerializeField] private UILabel[] TextSkipToggleList;
		[SerializeField] private UILabel[] TextVRAMList;
		/// <summary>
		/// Starting visibility of every TextVRAMList label; OnSwapLogView overwrites it when
		/// toggling.
		/// </summary>
		[SerializeField] private bool TextVRAMList_Logflg = false;
		[SerializeField] private Transform DebugFrame;

		/// <summary>
		/// Shown after init for chapters other than cp11 and cp12, hidden while the game menu popup
		/// is open and shown again when it closes.
		/// </summary>
		[SerializeField] private GameObject activeGameMenuAnchor;

		[SerializeField] private Camera renderCamera;

		public Camera RenderCamera
		{
			get { return renderCamera; }
		}

		[SerializeField] private GameObject root;

		public GameObject Root
		{
			get { return root; }
		}

		/// <summary>
		/// Active only in chapters cp11 and cp12; OnBackScene disables its collider.
		/// </summary>
		[SerializeField] private GameObject backButton;

		protected override void OnAwake()
		{
			base.OnAwake();
		}
		
		private Obnedor.DataManager dataManager;
		/// <summary>
		/// Passed to the save-position calls in OnSave and decides there whether history is saved;
		/// OnAutoSaveFinished keeps a callback only while it is false.
		/// </summary>
		private bool autoSaveFileWrite = true;

		/// <summary>
		/// Can end early with a scene change or popup from the resource check; otherwise shows the
		/// loading indicator, waits a frame and initializes the engine.
		/// </summary>
		private IEnumerator Start()
		{
			dataManager = Obnedor.DataManager.GetDataManager();
			
			// Editor, iPhone and Android enter the resource check; the editor skips it unless
			// resource download is enabled in editor prefs, and desktop players and other
			// platforms go straight to setup.
			switch ( Application.platform ) {
				case RuntimePlatform.OSXEditor:
				case RuntimePlatform.WindowsEditor:
				case RuntimePlatform.IPhonePlayer:
				case RuntimePlatform.Android:
					if ( ( Application.platform == RuntimePlatform.WindowsEditor || Application.platform == RuntimePlatform.OSXEditor ) && !Obnedor.UniLib.UniLibEditorPrefsConfig.IsDownloadResource ) {
						//エディタ動作時、DL有効時以外、スルー
						break;
					}
					//必要なデータがダウンロードされているかのチェック
					if ( BackDL.IsNewResources() ) {
						//新データあり
						if ( BackDL.IsDownloaded() ) {
							//ダウンロード本体含め自作DL完了している場合はそちらへ
							TwoButtonPopup popup_;
							// Start ends right after this popup is shown, so the setup below is
							// not reached; OK goes to Loading, Cancel to MainMenu.
							popup_ = PopupBase.Create<TwoButtonPopup>();
							popup_.SetTexts( Localization.Get( "option_resource_new_title" ), Localization.Get( "option_resource_new" ) );
							popup_.SetButtonOk( () => { SceneChange( "Loading", FadeManager.FadeType.Normal ); } );
							popup_.SetButtonCancel( () => { SceneChange( "MainMenu", FadeManager.FadeType.Normal ); } );
							popup_.Show();
						}
						else {
							//新ゲーム本体のDLルートへジャンプ
							//Loading画面へ送る
							SceneChange( "Loading", FadeManager.FadeType.Normal );
						}
						yield break; //チェック後はここで終了
					}

					//ローカル側チェッカー   サーバー側DLへ戻るかどうかの判定
					var ret = BackDL.GetNotFoundChapterFile();
					// An empty result means no chapter file is missing, so control leaves the
					// switch and continues to normal setup.
					if ( string.IsNullOrEmpty( ret ) ) {
						//ここは通っても、ゲーム本体側のチェックをしてほしい。
						break;
					}
					// A load already in progress goes straight to Loading; if an earlier check
					// already failed, setup continues without asking again.
					if ( BackDL.IsLoading() ) {
						SceneChange( "Loading", FadeManager.FadeType.Normal );
						yield break;
					} else if ( BackDL.IsResourceCheckFailed() ) {
						break;
					} else {
						// The failure is marked before the popup, so a later check that sees
						// IsResourceCheckFailed skips this popup and continues setup.
						BackDL.SetResourcesCheckFailed();
						var popup_2 = PopupBase.Create<TwoButtonPopup>();
						// 'no chapter' and 'no chapter data' pick list messages; any other value
						// keeps the file-not-found key, and ret is passed to String.Format in
						// every case.
						string resName = "option_resource_file_not_found";
						if ( "no chapter" == ret ) {
							resName = "option_resource_list_not_found";
						} else if ( "no chapter data" == ret ) {
							resName = "option_resource_list_is_empty";
						}

						popup_2.SetTexts( Localization.Get( "error" ), String.Format( Localization.Get( resName ), ret ) );
						popup_2.SetButtonRight( Localization.Get( "option_resource_file_not_found_ok" ), () => {
							//インターネットDLへ
							popup_2.Close();
							// Forces a download in Loading; the storage flag is external when
							// IsResourceDownloadCache is true, cache otherwise.
							var param = new Dictionary<Define.SCENE_PARAMS, object> {
								{ Define.SCENE_PARAMS.LOADING_FORCE_DOWNLOAD, true }
							};
							if ( BackDL.IsResourceDownloadCache() ) {
								param[Define.SCENE_PARAMS.LOADING_EXTERNAL_STORAGE] = true;
							} else {
								param[Define.SCENE_PARAMS.LOADING_CACHE_STORAGE] = true;
							}
							SceneChange( "Loading", FadeManager.FadeType.Normal, param );
						} );
						popup_2.SetButtonLeft( Localization.Get( "option_resource_file_not_found_cancel" ), () => {
							//このまま進行
							popup_2.Close();
							SceneChange( "MainMenu", FadeManager.FadeType.Normal );
						} );
						popup_2.Show();
						yield break;
					}
				case RuntimePlatform.OSXPlayer:
				case RuntimePlatform.WindowsPlayer:
					break;
				default:
					break;
			}

			// With sound on, onFadeOutBGM starts true, so Update fades the playing BGM out from
			// the first frame of this scene.
			var systemSaveData = Obnedor.DataManager.GetDataManager().systemSaveData;
			onFadeOutBGM = systemSaveData.Sound;

			foreach ( UILabel target in TextVRAMList ) {
				target.gameObject.SetActive( TextVRAMList_Logflg );
			}
			// ScenarioEngineLoadingFinish removes this indicator; the one-frame yield lets it
			// render before setup continues.
			ShowLoadingIndicator();
			yield return null;

			var jsonObject = new Dictionary<string, object>();
			jsonObject.Add( "system", dataManager.gameRootData.getDictionaryObjects() );
			
			Obnedor.ContinueData autoSaveData = null;
			// Both flags default to true and can be overridden once by scene params below.
			engine.isAutoSave = true;
			engine.isAlreadyRead = true;

			// Each scene param read here is removed afterwards, so a reload of this scene falls
			// back to dataManager.autoSaveData and the default flags.
			if ( dataManager.nextSceneParam.ContainsKey( "PlayContinueData" ) ) {
				autoSaveData = dataManager.nextSceneParam[ "PlayContinueData" ] as Obnedor.ContinueData;
				dataManager.nextSceneParam.Remove( "PlayContinueData" );
			} else {
				autoSaveData = dataManager.autoSaveData;
			}
			if ( dataManager.nextSceneParam.ContainsKey( "NoAutoSave_StartSaveData" ) ) {
				engine.isAutoSave = (bool)dataManager.nextSceneParam[ "NoAutoSave_StartSaveData" ];
				dataManager.nextSceneParam.Remove( "NoAutoSave_StartSaveData" );
			}
			if ( dataManager.nextSceneParam.ContainsKey( "NoAlreadyRead_StartSaveData" ) ) {
				engine.isAlreadyRead = (bool)dataManager.nextSceneParam[ "NoAlreadyRead_StartSaveData" ];
				dataManager.nextSceneParam.Remove( "NoAlreadyRead_StartSaveData" );
			}
			jsonObject.Add( "autosave", autoSaveData.getDictionaryObjects() );

			var jsonString = MiniJSON.Json.Serialize( jsonObject );

			engine.Language = dataManager.systemSaveData.Language;
			StateControllerAliceHD.VibrateSetting = dataManager.systemSaveData.Vibrate;

			// The callback only hides the loading indicator shown above.
			engine.SetLoadingFinishCallback( () =>
			{
				ScenarioEngineLoadingFinish();
			} );
			// Work that needs the initialized engine goes in this callback: text settings,
			// StartEngine, history and the chapter-based column flag.
			engine.Initialize( "defff", jsonString, () =>
			{
				// With no save file yet, the font settings are seeded from the current
				// Setting.text values before being applied.
				if ( !Obnedor.DataManager.isSaveDataFileExists() ) {
					dataManager.systemSaveData.SetFontNumOfLine( Setting.text.numOfLine );
					dataManager.systemSaveData.SetFontInterval( Setting.text.interval );
				}
				SetTextSetting( dataManager.systemSaveData.FontNumOfLine, dataManager.systemSaveData.FontInterval );

				// GameMenuCloseButton compares the line count against this to decide whether to
				// reload the scene.
				oldFontNumOfLine = dataManager.systemSaveData.FontNumOfLine;

				engine.StartEngine( new NightmareParser() );

				// A null load becomes an empty list, so engine.history.items is not null for
				// BackLogButton and the later saves.
				var history = dataManager.historyData.Load();
				if ( history == null ) {
					history = new List<History.Item>();
				}
				engine.history.items = history;

				engine.actor.mute = !dataManager.systemSaveData.Sound;

				// Example: script cp11/x gives cp11, setting column 1 and showing the back button;
				// cp12 sets 3; any other chapter, or null, sets 2 and shows the game menu anchor.
				var chapter = GetCurrentChapter();
				bool isTitleColumn = false;
				switch ( chapter ) {
					case "cp11":
						isTitleColumn = true;
						SaveData.system.flags[ "column" ] = "1";
						break;
					case "cp12":
						isTitleColumn = true;
						SaveData.system.flags[ "column" ] = "3";
						break;
					default:
						SaveData.system.flags[ "column" ] = "2";
						activeGameMenuAnchor.SetActive( true );
						break;
				}

				backButton.SetActive( isTitleColumn );
			} );

			// Moves root left by half the width and up by half the height; for width 1920 and
			// height 1080 that is (-960, 540, 0).
			root.transform.localPosition = new Vector3( Setting.width / 2 * -1, Setting.height / 2, 0 );
		}

		private const float ADD_FADE_VOLUME = 0.02f;
		private bool onFadeOutBGM = false;

		/// <summary>
		/// 設定されている音楽の消音。
		/// </summary>
		private void FadeOutBGM()
		{
			var bgm = commonManager.bgmManager;
			// Runs once per frame from Update: from volume 1.0, steps of 0.02 reach zero after
			// about 50 frames, then the BGM stops.
			bgm.volume -= ADD_FADE_VOLUME;
			if ( bgm.volume <= 0.0f ) {
				onFadeOutBGM = false;
				bgm.StopBGM( false );
				// Volume goes back to 1.0 after stopping so the next BGM starts at full volume;
				// clearing onFadeOutBGM ends the per-frame calls.
				bgm.volume = 1.0f;
			}
		}
		private void Update()
		{
			//FadeOut処理
			if ( onFadeOutBGM ) {
				FadeOutBGM();
			}
		}

		/// <summary>
		/// The system entry sets gameRootData's top chapter, paragraph and flags; the autosave
		/// record under SaveData.saveNamespace updates dataManager.autoSaveData; a pending
		/// onAutoSaveFinished then runs once.
		/// </summary>
		private void OnSave( string saveDataJsonString )
		{
			Debugger.Log( "engine saved", saveDataJsonString );
			Debugger.Log( "file write : ", autoSaveFileWrite );

			var jsonData = Utility.JsonToDictionary<object>( MiniJSON.Json.Deserialize( saveDataJsonString ) );
			if ( jsonData.ContainsKey( "system" ) ) {
				var systemData = Utility.JsonToDictionary<object>( jsonData[ "system" ] );
				dataManager.gameRootData.SetTopChapter( Obnedor.UniLib.ObnedorTools.ToInt( systemData[ "chapter" ], 0 ), Obnedor.UniLib.ObnedorTools.ToInt( systemData[ "paragraph" ], 0 ), autoSaveFileWrite );

				dataManager.gameRootData.Flags = Utility.JsonToDictionary<string>( systemData[ "flags" ] );
			}

			if ( jsonData.ContainsKey( SaveData.saveNamespace ) ) {
				var saveData = Utility.JsonToDictionary<object>( jsonData[ SaveData.saveNamespace ] );
				if ( saveData.ContainsKey( "autosave" ) ) {
					var autoSaveData = Utility.JsonToDictionary<object>( saveData[ "autosave" ] );
					dataManager.autoSaveData.setSavePosition(
						Obnedor.UniLib.ObnedorTools.ToInt( autoSaveData[ "chapter" ], 0 ),
						Obnedor.UniLib.ObnedorTools.ToInt( autoSaveData[ "paragraph" ], 0 ),
						(string)autoSaveData[ "script" ],
						Obnedor.UniLib.ObnedorTools.ToInt( autoSaveData[ "page" ], 0 ),
						(string)autoSaveData[ "title" ],
						(string)autoSaveData[ "time" ],
						Utility.JsonToDictionary<string>( autoSaveData[ "flags" ] ),
						autoSaveFileWrite
					);
					// History is saved only when autoSaveFileWrite is on, the same flag passed to
					// setSavePosition above.
					if ( autoSaveFileWrite ) {
						dataManager.historyData.Save( engine.history.items );
					}
					Debugger.Log( "on save data update", SaveData.jsonString );
				}
			}

			//--save data end callback------------------
			if ( onAutoSaveFinished != null ) {
				// Cleared after the call so each stored callback runs for one save only.
				onAutoSaveFinished();
				onAutoSaveFinished = null;
			}
		}

		private void OnException( ScenarioEngineException e )
		{
			Debugger.Log( "engine exception", e );
		}

		private void OnExternalCommand( Dictionary<string, string> option )
		{
			Debugger.Log( "external command ", option );

			// option must hold def, since the Dictionary indexer throws on a missing key; values
			// that match no branch are ignored.
			string flagStr = option[ "def" ];
			if ( flagStr.Equals( "title" ) ) {
				ToTitle( true );
			} else if ( flagStr.Equals( "titleWithoutSave" ) ) {
				ToTitle( false );
			} else if ( flagStr.Equals( "firstReview" ) ) {
				ToStoreReview( false, flagStr );
			} else if ( flagStr.Equals( "clearReview" ) ) {
				ToStoreReview( true, flagStr );
			} else if ( flagStr.Equals( "ccallEpisode" ) || flagStr.Equals( "ccallColumn1" ) || flagStr.Equals( "ccallColumn2" ) ) {
				ToCCall( flagStr );
			} else if ( flagStr.Equals( "ccallCol2-01" )
			 || flagStr.Equals( "ccallCol2-02" )
			 || flagStr.Equals( "ccallCol2-03" )
			 || flagStr.Equals( "ccallCol2-04" )
			 || flagStr.Equals( "ccallCol2-05" )
			 || flagStr.Equals( "ccallCol2-06" )
			 || flagStr.Equals( "ccallCol2-07" )
			 || flagStr.Equals( "ccallCol2-08" )
			 || flagStr.Equals( "ccallCol2-09" )
			 || flagStr.Equals( "ccallCol2-10" )
			 || flagStr.Equals( "ccallCol2-11" )
			 || flagStr.Equals( "ccallCol2-12" )
			 || flagStr.Equals( "ccallCol2-13" ) ) {
				// Turns the suffix into a zero-based index: ccallCol2-01 gives 0 and ccallCol2-13
				// gives 12, by testing each two-digit suffix with EndsWith.
				for ( int i = 0; i < 13; i ++ ) {
					var number = string.Format( "{0:00}", i + 1 );
					if ( flagStr.EndsWith( number ) ) {
						SetCCallColumn2Read( i );
						break;
					}
				}
			}
		}

		private void OnFileWriteChange( bool enable )
		{
			autoSaveFileWrite = enable;
		}

		private Action onAutoSaveFinished;
		/// <summary>
		/// With file writing on, the action is dropped and never run; with it off, it is kept for
		/// OnSave, and a later call replaces an earlier pending action.
		/// </summary>
		private void OnAutoSaveFinished( Action action )
		{
			if ( autoSaveFileWrite ) {
				action = null;
			} else {
				onAutoSaveFinished = action;
			}
		}

		/// <summary>
		/// Static, so the value survives reloads of this scene; set in the init callback and when
		/// the game menu opens.
		/// </summary>
		static int oldFontNumOfLine;
		/// <summary>
		/// Nothing happens while the actor is skipping or once flags holds the _review_-prefixed
		/// name; otherwise analysis stops and the review popup opens with touch-outside and back
		/// key disabled.
		/// </summary>
		private void ToStoreReview( bool isFinish, string flagName )
		{
			ScenarioEngine engine = Singleton<ScenarioEngine>.instance;
			var actor = engine.actor;
			if ( actor.isSkip ) {
				//skip中はカウントしない。
				return;
			}
			flagName = "_review_" + flagName;
			if ( SaveData.system.flags.ContainsKey( flagName ) ) {
				//すでに立ってるフラグだからスキップ
				return;
			}
			actor.StopAnalyze();

			ReviewPopup popup = PopupBase.Create<ReviewPopup>();
			popup.UpdateView( isFinish, flagName );
			popup.IsDisableDisplayTouch = true;
			popup.IsDisableBackKey = true;
			popup.Show();
		}

		private void SetCCallColumn2Read( int no )
		{
			dataManager.systemSaveData.setSCCall2Read( no );
		}

		/// <summary>
		/// isClear replaces the autosave with fresh ContinueData and writes it, so the next play
		/// starts over; titleWithoutSave keeps the autosave.
		/// </summary>
		private void ToTitle( bool isClear )
		{
			engine.actor.StopAnalyze();
			if ( isClear ) {
				var dataManager = Obnedor.DataManager.GetDataManager();
				//NewGame = はじめから
				dataManager.autoSaveData = new Obnedor.ContinueData();
				dataManager.autoSaveData.initParameters();
				dataManager.WriteSaveData();
			}
			var gameMain = GameObject.FindObjectOfType<GameMain>();
			gameMain.SceneChange( "Title", FadeManager.FadeType.Normal );
		}
		private void ToCCall( string name )
		{
			engine.actor.StopAnalyze();

			//BGM再開
			if ( dataManager.systemSaveData.Sound ) {
				var bgm = CommonManager.GetInstance().bgmManager;
				bgm.volume = 1;
				if ( !onFadeOutBGM ) {
					bgm.StartBGM( Obnedor.UniLib.BGMManager.BGMType.Title, true, false );
				}
			}

			// Only the episode route clears and rewrites the autosave before leaving.
			if ( name.Equals( "ccallEpisode" ) ) {
				dataManager.autoSaveData = new Obnedor.ContinueData();
				dataManager.autoSaveData.initParameters();
				dataManager.WriteSaveData();
				ToCCallEpisode();
			} else if ( name.Equals( "ccallColumn1" ) ) {
				ToCCallColumn1();
			} else if ( name.Equals( "ccallColumn2" ) ) {
				ToCCallColumn2();
			}
		}
		public void ToCCallEpisode()
		{
			SceneChange( "CEpisode", FadeManager.FadeType.Normal );
		}
		public void ToCCallColumn1()
		{
			// The key is removed first because Dictionary.Add throws on a duplicate key.
			if ( dataManager.nextSceneParam.ContainsKey( "CCallColumnView" ) ) {
				dataManager.nextSceneParam.Remove( "CCallColumnView" );
			}
			dataManager.nextSceneParam.Add( "CCallColumnView", "view1" );
			SceneChange( "CColumn", FadeManager.FadeType.Normal );
		}
		public void ToCCallColumn2()
		{
			if ( dataManager.nextSceneParam.ContainsKey( "CCallColumnView" ) ) {
				dataManager.nextSceneParam.Remove( "CCallColumnView" );
			}
			dataManager.nextSceneParam.Add( "CCallColumnView", "view2" );
			SceneChange( "CColumn", FadeManager.FadeType.Normal );
		}

		/// <summary>
		/// Disables the back button's collider and restarts BGM; only chapters cp11 and cp12 then
		/// leave for a column view, others stay in this scene.
		/// </summary>
		public void OnBackScene()
		{
			engine.actor.StopAnalyze();
			if ( backButton != null ) {
				var backCollider = backButton.GetComponent<Collider>();
				if ( backCollider ) {
					backCollider.enabled = false;
				}
			}
			//BGM再開
			if ( dataManager.systemSaveData.Sound ) {
				var bgm = CommonManager.GetInstance().bgmManager;
				bgm.volume = 1;
				if ( !onFadeOutBGM ) {
					bgm.StartBGM( Obnedor.UniLib.BGMManager.BGMType.Title, true, false );
				}
			}

			string chapter = GetCurrentChapter();
			switch ( chapter ) {
				case "cp11":
					ToCCallColumn1();
					break;
				case "cp12":
					ToCCallColumn2();
					break;
				default:
					break;
			}
		}

		/// <summary>
		/// Reloads by creating a SceneLoader for GameMain in Change mode.
		/// </summary>
		public IEnumerator OnReload()
		{
			Debug.Log( "Reload" );
			const string next_scene = "GameMain";
			yield return StartCoroutine( switchScene( next_scene ) );
		}
		private IEnumerator switchScene( string next_scene )
		{
			SceneLoader.Create( next_scene, SceneLoader.LoadType.Change );
			yield return null;
		}

		/// <summary>
		/// No effect before the engine starts or while StateController.isDeterSkip is set; if the
		/// actor waits for a touch, a Down flick is dispatched so the wait receives input.
		/// </summary>
		public void OnSkipTextOn()
		{
			if ( !engine.hasStarted ) {
				return;
			}
			if ( StateController.isDeterSkip ) {
				return;
			}
			engine.actor.isForceTextSkip = true;
			if ( engine.actor.isStopUntilTouch ) {
				Flicker.Dispatch( Flicker.Direction.Down );
			}

			foreach ( UILabel target in TextSkipToggleList ) {
				target.text = "SKIP\nON";
			}
		}

		public void OnSkipTextOff()
		{
			if ( !engine.hasStarted ) {
				return;
			}
			engine.actor.isForceTextSkip = false;

			foreach ( UILabel target in TextSkipToggleList ) {
				target.text = "SKIP\nOFF";
			}
		}

		public void OnToggleSkipText()
		{
			if ( !engine.hasStarted ) {
				return;
			}
			if ( engine.actor.isForceTextSkip ) {
				OnSkipTextOff();
			} else {
				OnSkipTextOn();
			}
		}

		public void OnSwapLogView()
		{
			// The first label's visibility decides the new state for all of them, so labels that
			// were out of step are brought into line.
			if ( TextVRAMList == null || TextVRAMList.Length == 0 ) {
				return;
			}
			var active = !TextVRAMList[ 0 ].gameObject.activeSelf;
			TextVRAMList_Logflg = active;
			Debug.Log( "VRAM active to: " + active );
			foreach ( UILabel target in TextVRAMList ) {
				target.gameObject.SetActive( active );
			}
		}

		public void OnFrameLogView()
		{
			var active = !DebugFrame.gameObject.activeSelf;
			Debug.Log( "DebugFrame active to: " + active );
			DebugFrame.gameObject.SetActive( active );
		}

		/// <summary>
		/// Records the line count before the menu opens so GameMenuCloseButton can detect a change,
		/// pauses analysis, and hides the menu anchor while the popup is up.
		/// </summary>
		public void OnGameMenuButton()
		{
			oldFontNumOfLine = dataManager.systemSaveData.FontNumOfLine;

			engine.actor.StopAnalyze();
			var popup = PopupBase.Create<GameMenuPopup>();
			popup.OnCloseFinish = () => {
				GameMenuCloseButton();
			};
			popup.OnBackLogClose = () => {
				BackLogButton();
			};
			popup.onMainMenu = () => {
				//Titleへ戻ったら音楽を止める
				BGMPlayer.Stop();
			};

			popup.Show();
			//ポップアップとGameMenuButton の排他
			OnGameMenuButtonDeactive();
		}

		public void GameMenuCloseButton()
		{
			activeGameMenuAnchor.SetActive( true );

			engine.actor.StartAnalyze();

			//表示バグが起こるため、やり直し
			if ( oldFontNumOfLine != dataManager.systemSaveData.FontNumOfLine ) {
				// Example: 3 lines before the menu and 4 after reloads the scene after 0.5
				// seconds, so setup applies the new count.
				Utility.Delay( 0.5f, () => { SceneChange( "GameMain", FadeManager.FadeType.Normal ); } );
			}
		}

		/// <summary>
		/// Returns null when engine or actor is missing, or when the script name has no slash or
		/// starts with one; cp12/a gives cp12.
		/// </summary>
		public string GetCurrentChapter()
		{
			if ( this.engine == null || this.engine.actor == null ) {
				return null;
			}
			var currentScript =
				this.engine.actor.getCurrentScriptFilename();
			int slashIndex = currentScript.IndexOf( "/" );
			if ( slashIndex <= 0 ) {
				return null;
			}
			return currentScript.Substring( 0, slashIndex );
		}

		public void OnGameMenuButtonDeactive()
		{
			activeGameMenuAnchor.SetActive( false );
		}

		public void OnGameMenuButtonActive()
		{
			activeGameMenuAnchor.SetActive( true );
		}

		[SerializeField] private GameObject indicatorParent;
		private GameObject indicator;

		private void ScenarioEngineLoadingFinish()
		{
			HideLoadingIndecator();
		}

		private void ShowLoadingIndicator()
		{
			// Loaded from a Resources prefab under indicatorParent and scaled to 0.75.
			indicator = Obnedor.UniLib.ObnedorTools.CreateFromResourcePrefabInParent( "Prefabs/Common/IndicatorLoopGameMain", indicatorParent );
			indicator.transform.localScale = new Vector3( 0.75f, 0.75f, 0.75f );
		}
		private void HideLoadingIndecator()
		{
			if ( indicator != null ) {
				GameObject.Destroy( indicator );
				indicator = null;
			}
		}

		/// <summary>
		/// Each item becomes its name and colon when named, then its text and a blank line, with a
		/// dashed separator after every item but the last.
		/// </summary>
		public void BackLogButton()
		{
			var history = engine.history;
			var popup = PopupBase.Create<Obnedor.BackLogPopup>();
			string text = string.Empty;
			for ( int i = 0; i < history.items.Count; i ++ ) {
				var item = history.items[ i ];
				if ( !string.IsNullOrEmpty( item.name ) ) {
					text += item.name + ":\n";
				}
				text += item.text + "\n";
				text += "\n";
				if ( i != history.items.Count - 1 ) {
					text += "----------\n\n";
				}
			}
			// Integer division happens before the cast: numOfLine 3 gives 540/4 = 135, and 6 gives
			// 77 since 77.14 truncates.
			int showTextNumerOfLine = Mathf.FloorToInt( (float)( 540 / ( Setting.text.numOfLine + 1 ) ) );
			popup.SetLogText( text, showTextNumerOfLine );
			popup.Show();
		}

		/// <summary>
		/// ResetSetting runs after the new line count is stored and before the interval is
		/// assigned, so the assigned interval is the final value.
		/// </summary>
		private void SetTextSetting( int numOfLine, float interval )
		{
			Setting.text.numOfLine = numOfLine;
			Setting.text.ResetSetting();
			Setting.text.interval = interval;
		}

		/// <summary>
		/// Resuming does nothing; on pause it retries WriteSaveDataOnApplicationPause once per
		/// frame until it returns true, then saves history.
		/// </summary>
		private IEnumerator OnApplicationPause( bool paused )
		{
			if ( !paused ) {
				yield break;
			}
			//データ保存を試みる
			while (
				!dataManager.WriteSaveDataOnApplicationPause()
			) {
				yield return null;
			}

			dataManager.historyData.Save( engine.history.items );

			yield break;
		}

		void OnDestroy()
		{
			// Save data is always written on teardown; history only while engine is still
			// assigned.
			dataManager.WriteSaveData();
			if ( engine != null ) {
				dataManager.historyData.Save( engine.history.items );
			}
		}
	}
}
