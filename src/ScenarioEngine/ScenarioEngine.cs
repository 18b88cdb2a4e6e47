/*
 * Singleton MonoBehaviour that drives scenario playback. Initialize sets up settings, layers, save
 * data and resources, and marks the engine initialized only when ResourceManager reports its
 * utility files loaded. StartEngine then hands a Parser to the Actor, and Update advances the
 * Actor each frame. Any exception from Initialize or Update goes to the ExceptionListener
 * component and sets a flag that stops further updates. Cleanup for characters and the texture
 * pool is chained onto the onDestroy delegate and runs when the component is destroyed.
 */
using UnityEngine;

namespace ScenarioEngine
{
public class ScenarioEngine : Singleton<ScenarioEngine>{
    public Actor actor { get; private set; }
    public History history { get { return _history; } }
    public bool hasInitialized { get; private set; }
    public bool hasStarted { get; private set; }
    /// <summary>
    /// These listener components are looked up on the same GameObject in Awake; any of them may be
    /// null.
    /// </summary>
    public static SaveDataListener saveDataListener { get { return instance._saveDataListener; } }
    public static ExternalCommandListener externalCommandListener { get { return instance._externalCommandListener; } }
    public static ExceptionListener exceptionListener { get { return instance._exceptionListener; } }
    public static FileWriteControlListener fileWriteControlListener { get { return instance._fileWriteControlListener; } }
    public static SaveFinishedListener saveFinishedListener { get { return instance._saveFinishedListener; } }
    /// <summary>
    /// この実装は関数ポインタを関数リストのようにし、
    /// 呼び出すときは、OnDestroyDelegete()とかける
    /// </summary>
    public delegate void OnDestroyDelegate();
    /// <summary>
    /// Multicast: each += adds a handler, and OnDestroy calls them all once and then clears the
    /// list.
    /// </summary>
    public OnDestroyDelegate onDestroy;
    [SerializeField] History _history;
    private SaveDataListener _saveDataListener;
    private ExternalCommandListener _externalCommandListener;
    private ExceptionListener _exceptionListener;
    private FileWriteControlListener _fileWriteControlListener;
    private SaveFinishedListener _saveFinishedListener;
    /// <summary>
    /// Set by TellException. Nothing in this class clears it, so after an error Update stays
    /// stopped.
    /// </summary>
    private bool isException;
    
    private string _Language = string.Empty;
    public string Language {
        get { return instance._Language; }
        set { instance._Language = value; }
    }

    private bool _autosave = true;
    public bool isAutoSave {
        get { return instance._autosave; }
        set { instance._autosave = value; }
    }

    private bool _alreadyread = true;
    public bool isAlreadyRead {
        get { return instance._alreadyread; }
        set { instance._alreadyread = value; }
    }
    
    public void Initialize(string saveNamespace, string saveDataJsonString, System.Action callback) {
        // Defaults to Japanese, which ResourceManager maps to the "jp/" scenario folder.
        if (string.IsNullOrEmpty (instance.Language)) {
            instance.Language = SystemLanguage.Japanese.ToString ();
        }

        CheckExceptionAndDo(delegate(){
            Setting.Initialize();
            LayerManager.Initalize ();
			SaveData.Initialize(saveNamespace, saveDataJsonString);
			// The steps after this call run right away without waiting for the callback, so
			// hasInitialized may still be false while they run.
			ResourceManager.Initialize ( delegate(){
                hasInitialized = true;
                if( history != null )
                {
                    history.Initialize();
                }
                if(callback != null) {
                    callback();
                }
            });
			// Moves the origin to the top-left of the screen: a width of 1280 and a height of 720
			// give (-640, 360, 0).
			transform.localPosition = new Vector3(Setting.width / 2 * (-1), (float)(Setting.height / 2), 0);
			Screen.orientation = Setting.orientation == Setting.Orientation.Landscape ? ScreenOrientation.LandscapeLeft : ScreenOrientation.Portrait;
    
            onDestroy += Character.GetScenarioEngineDestroyDelegate();
            onDestroy += ResourcePoolManager.GetScenarioEngineDestroyDelegate();
        });
    }

    public void StartEngine(Parser p){
        // Errors here are reported through the listener rather than thrown, and they also stop
        // Update.
        if (!hasInitialized){
            TellException( new ScenarioEngineException( "you must initialize ScenarioEngine!" ) );
            return;
        }

        if (p == null){
            TellException( new ScenarioEngineException( "Parser is null" ) );
            return;
        }

        actor.Start(p, _autosave, _alreadyread);
        hasStarted = true;
    }

    public void SetLoadingFinishCallback(System.Action callback) {
        if (actor == null) { actor = new Actor(); }
        actor.SetLoadingFinishCallback(callback);
    }


    protected override void Awake() {
        base.Awake();
        _saveDataListener = GetComponent<SaveDataListener>();
        _externalCommandListener = GetComponent<ExternalCommandListener>();
        _exceptionListener = GetComponent<ExceptionListener>();
        _fileWriteControlListener = GetComponent<FileWriteControlListener>();
        _saveFinishedListener = GetComponent<SaveFinishedListener>();
        actor = new Actor();
    }

    /// <summary>
    /// MonoBehaviour:Update
    /// </summary>
    void Update(){
        // Skips frames until Initialize has finished and StartEngine has succeeded, and skips
        // every frame after an error.
        if (!hasInitialized || !hasStarted || isException) { return; }
        
        CheckExceptionAndDo(delegate(){
            actor.Update();
        });
    }

    /// <summary>
    /// エラーチェックと共に処理を行います。
    /// </summary>
    /// <param name="action">処理</param>
    void CheckExceptionAndDo(System.Action action) {
        // Both catch branches end in TellException; the general one wraps the exception first.
        try {
            action();
        } catch (ScenarioEngineException e) {
            TellException(e);
        } catch (System.Exception e) {
            TellException(e);
        }
    }

    /// <summary>
    /// MonoBehaviour:OnDestroy
    /// </summary>
    void OnDestroy() {
        if(onDestroy!=null) { onDestroy(); }
        onDestroy = null;
        Debugger.Log("Scenario Engine destroyed!");
    }
    
    private void TellException(ScenarioEngineException e){
        Debugger.Log("Scenario engine error!", e.Message);
        Debugger.Log("error stack trace is", e.StackTrace);
        isException = true;
        if(_exceptionListener != null) {
            _exceptionListener.OnException(e);
        }
    }

    private void TellException(System.Exception e){
        // Only the message is carried over; the original exception type and stack trace are not
        // kept.
        TellException(new ScenarioEngineException(e.Message));
    }

    public static bool IsResourcePoolPossible() {
        // usedHeapSize is in bytes and systemMemorySize in megabytes, so the total is scaled to
        // bytes before subtracting. With 2048 MB of memory and 100 MB used, about 1948 MB remain,
        // above the 128 MB (134217728 bytes) threshold, so pooling is allowed.
        uint memused = Profiler.usedHeapSize;
        long memtotal = (long)SystemInfo.systemMemorySize * 1024 * 1024;
        long memavail = memtotal - memused;
        if (memavail < 134217728f) {
            return false;
        } 
        return true;
    }

}
}
