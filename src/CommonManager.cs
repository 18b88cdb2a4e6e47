/*
 * Keeps one persistent object that owns the shared BGM and SE managers, the BackDL component and
 * any optional manager objects, and it drives screen fades. Awake registers the static instance,
 * keeps the object across scene loads, sets the frame rate and builds the child managers.
 * GetInstance loads the "CommonManager" resource prefab only when no instance is registered.
 * FadeOut and FadeIn work as a pair: FadeOut creates a veil under the fade root, and FadeIn plays
 * it back and clears it once the fade-in finishes. ResetApp destroys every root object and reloads
 * scene 0.
 */
using UnityEngine;
using System.Collections.Generic;
using Obnedor.UniLib;

using Obnedor;

/// <summary>
/// 共通管理クラス
/// </summary>
[System.Serializable]
[RequireComponent(typeof(AudioListener))]
public class CommonManager : MonoBehaviour
{
	/// <summary>
	/// フェードタイプ毎に対応するPrefabの名称のディクショナリ
	/// </summary>
	public Dictionary<FadeType, string> fadeTypePrefabName = new Dictionary<FadeType, string>
		{
			{ FadeType.Normal, "Prefabs/Fade/NormalFade" }
		};

	
	/// <summary>
	/// このクラスのインスタンス
	/// </summary>
	private static CommonManager instance = null; 

	/// <summary>
	/// オプション管理クラス
	/// </summary>
	private Dictionary< string, GameObject > optionManagers = new Dictionary< string, GameObject >();

	/// <summary>
	/// フェードの親要素のゲームオブジェクト
	/// </summary>
	private GameObject fadeInOutRoot;
	
	/// <summary>
	/// BGM管理クラス
	/// </summary>
	public BGMManager bgmManager { get; private set; }
	
	/// <summary>
	/// SE管理クラス
	/// </summary>
	public SEManager seManager { get; private set; }
	
	/// <summary>
	/// バイブ・発光管理クラス
	/// </summary>
	public BackDL bdlManager { get; private set; }

	/// <summary>
	/// フェード用のアニメーションなどの制御
	/// </summary>
	public FadeVeilBase fadeVeil { get; private set; }
	
	/// <summary>
	/// Veibrateを使うか
	/// </summary>
	[SerializeField]
	private bool _useVibrate = false;
	public bool isUseVibrate { get { return _useVibrate; } }

	/// <summary>
	/// Awake
	/// </summary>
	private void Awake()
	{
		// Set first so that GetInstance returns this object instead of loading another copy of the
		// prefab.
		instance = this;
		DontDestroyOnLoad( gameObject );
		Application.targetFrameRate = 30;
		
		// 各種マネージャのインスタンスをアタッチ
		bgmManager = NGUITools.AddChild< BGMManager >( this.gameObject );
		seManager = NGUITools.AddChild< SEManager >( this.gameObject );

		// PlayerPrefs.GetInt returns 0 for a missing key, so each flag reads false until a
		// positive value has been saved.
		var isBgmOn = PlayerPrefs.GetInt ("BGM_PRONUNCIATION_FLAG") > 0;
		var isSeOn = PlayerPrefs.GetInt ("SE_PRONUNCIATION_FLAG") > 0;

		bgmManager.muteFlag = isBgmOn;
		seManager.muteFlag = isSeOn;

		bdlManager = this.gameObject.AddComponent<BackDL>();
		
		// Each prefab is created as a child and stored under its prefab name. Dictionary.Add
		// throws if two prefabs share a name.
		if (OptionalManagerSettings.Prefabs != null) {
			foreach (GameObject prefab in OptionalManagerSettings.Prefabs) {
				optionManagers.Add(prefab.name, ObnedorTools.AddChild (gameObject, prefab, false));
			}		
		}
		
		
	}

	/// <summary>
	/// Start
	/// </summary>
	private void Start()
	{
		// FlurryAgentへの登録
		if (!string.IsNullOrEmpty(FlurrySettings.CurrentFlurryAppID))
		{
			// Runs only when an app ID is set. OnDestroy ends the session under the same
			// condition, so every start has a matching end.
			UniLibInternal.FlurryWrapper.Init(FlurrySettings.CurrentFlurryAppID);
			UniLibInternal.FlurryWrapper.StartSessionWithErrorReportingFlag(FlurrySettings.CurrentFlurryAppID);
			UniLibInternal.FlurryWrapper.LogEvent("Start");
		}
	}
	
	/// <summary>
	/// Update
	/// </summary>
	private void Update()
	{
		
	}

	/// <summary>
	/// 終了時処理
	/// </summary>
	private void OnDestroy()
	{
		// Flurry Agentからの抜ける処理.
		if (!string.IsNullOrEmpty(FlurrySettings.CurrentFlurryAppID))
		{
			UniLibInternal.FlurryWrapper.EndSession();
		}
	}
	

	/// <summary>
	/// Fade処理を行う(フェードアウト)
	/// </summary>
	public void FadeOut(FadeType type = FadeType.Normal)
	{
		// A veil is made only for a type that has a registered prefab path and only while no veil
		// exists, so extra FadeOut calls before FadeIn do nothing.
		if( fadeTypePrefabName.ContainsKey( type ) && fadeVeil == null )
		{
			// 親のゲームオブジェクトを表示する
			fadeInOutRoot.SetActive( true );

			// 1フェードにつき一つしかないので、コンポーネント名で直接作成する
			fadeVeil = ObnedorTools.CreateFromResourcePrefabInParent< FadeVeilBase >( fadeTypePrefabName[ type ],
				fadeInOutRoot.GetComponentInChildren< UIPanel >().gameObject );
			
			// フェードアウトをする
			fadeVeil.FadeOut();
		}
	}

	/// <summary>
	/// Fade処理を行う(フェードイン)
	/// ※フェードアウトが終わってからじゃないと正常に動かないので、Mono管理には出来ません
	/// </summary>
	public bool FadeIn()
	{
		// Returns false when FadeOut has made no veil. The finish handler clears the veil
		// reference and hides the fade root, which lets the next FadeOut create a fresh veil.
		if( fadeVeil != null )
		{
			fadeVeil.FadeIn();
			fadeVeil.onFadeInFinished += () => {
				// フェードの消去と、親のゲームオブジェクトを非表示にする
				fadeVeil = null;
				fadeInOutRoot.SetActive( false );
			};
			return true;
		}

		return false;
	}

	/// <summary>
	/// オプション管理クラス取得
	/// </summary>
	/// <returns>オプション管理クラス</returns>
	public TClass GetOptionManager< TClass >() where TClass : Component
	{
		// Returns the component from the first option object that has one, or null if none has it.
		// A Dictionary's enumeration order is not defined, so when several objects match, which
		// one is returned is not fixed.
		foreach( KeyValuePair<string, GameObject > entry in optionManagers )
		{
			if( entry.Value.GetComponent<TClass>() != null )
			{
				return entry.Value.GetComponent<TClass>();
			}
		}
		return null;
	}

	/// <summary>
	/// 外部クラスからのインスタンス取得
	/// </summary>
	public static CommonManager GetInstance()
	{
		if( instance == null )
		{
			instance = ObnedorTools.CreateFromResourcePrefab< CommonManager >( "CommonManager" );
		}
		return instance;
	}

	/// <summary>
	/// アプリを初期化する
	/// </summary>
	public static void ResetApp()
	{
		// とりあえず先に自分を初期化
		instance = null;
		
		// 一番上位のゲームオブジェクトの子を破棄
		var objects = FindObjectsOfType(typeof(Transform));
		// Root transforms are collected first and destroyed in a second loop, so the set being
		// destroyed does not change while it is scanned. Because instance is cleared first, the
		// next GetInstance builds a new manager.
		List< Transform > targets = new List<Transform>();
		foreach (var obj in objects)
		{
			Transform transform = obj as Transform;
			if (transform.parent == null)
			{
				targets.Add(transform);
			}
		}

		foreach (var target in targets)
		{
			Destroy(target.gameObject);
		}

		// 較正
		System.GC.Collect();
		
		// ロード
		Application.LoadLevel(0);
	}

}
