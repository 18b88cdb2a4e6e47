/*
 * Resolves where scenario scripts, images, sounds and utility files live for the current data
 * location and language, then loads them on request by one of three routes: direct file reads for
 * WindowsLocal, Unity Resources for PhoneResource, and queued AssetBundle loads for PhoneDownload.
 * Initialize builds the directory strings and then loads the define and top-script files, calling
 * back once the top script is stored. The path getters and loaders rely on those strings being set
 * first. Synchronous loads also leave their result in static buffer properties, while
 * PhoneDownload loads return early and deliver only through the callback handed to
 * AssetBundleLoader. A separate root path for downloaded data is chosen by storage type and
 * remembered in PlayerPrefs.
 */
using UnityEngine;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using Obnedor.UniLib;

namespace ScenarioEngine
{
/// <summary>
/// リソースの読み込みを行います。(シングルトンパターンで実装)
/// </summary>
public class ResourceManager : Singleton<ResourceManager> {

    /// <summary>
    /// Sentinel meaning no starting page was given; HasPage compares the stored page against it.
    /// </summary>
    private const int DEFAULT_PAGE_INDEX = -1;
    private string basePath = string.Empty;
    private string imagePath = string.Empty;
    private string scriptPath = string.Empty;
    private string utilityPath = string.Empty;
    private string firstScriptFilename = string.Empty;
    private string defineFilename = string.Empty;
    private string topScriptFilename = string.Empty;
    private string soundPath = string.Empty;
    /// <summary>
    /// Format pattern filled by GetFlowchartFilename; id 3 gives "chapter3_flow.txt".
    /// </summary>
    private string flowchartFilename = "chapter{0}_flow.txt";
    /// <summary>
    /// Filled by GetFlowchartTitleFilename; id 3 gives "flowchart3titleatlas".
    /// </summary>
    private string flowchartTitleFilename = "flowchart{0}titleatlas";
    private string endlistFilename = "ending_list.txt";
    /// <summary>
    /// Only the WindowsLocal path list sets this at start-up, from its firstScriptPage entry.
    /// </summary>
    private int page = DEFAULT_PAGE_INDEX;
    /// <summary>
    /// Text of the define file with backslashes turned into forward slashes, set by
    /// ReloadUtilityFilies.
    /// </summary>
    private string defineString = string.Empty;
    private string topScript = string.Empty;

    /// <summary>
    /// Storage type names accepted by SetAbsoluteResourceRootPathStorageType; any other string is
    /// used as the root path itself.
    /// </summary>
    public const string STORAGE_TYPE_EXTERNAL = "external";
    public const string STORAGE_TYPE_SHARED_EXTERNAL = "shared_external";
     public const string STORAGE_TYPE_CACHE    = "cache";



    /// <summary>
    /// The static properties below forward to fields of the singleton instance, so they hold the
    /// result of the most recent synchronous load and are overwritten by the next one.
    /// </summary>
    private Texture _ReturnTextureBuffer;
    public static Texture ReturnTextureBuffer {
        get { return instance._ReturnTextureBuffer; }
        private set { instance._ReturnTextureBuffer = value; }
    }

    private string _ReturnTextBuffer = string.Empty;
    public static string ReturnTextBuffer {
        get { return instance._ReturnTextBuffer; }
        private set { instance._ReturnTextBuffer = value; }
    }

    private AudioClip _ReturnAudioClip;
    public static AudioClip ReturnAudioClip {
        get { return instance._ReturnAudioClip; }
        private set { instance._ReturnAudioClip = value; }
    }

    /// <summary>
    /// Set to the full requested name, extension included, before PhoneResource and PhoneDownload
    /// text loads strip the extension.
    /// </summary>
    private string _LoadTextFilename;
    public static string LoadTextFilename {
        get { return instance._LoadTextFilename; }
        private set { instance._LoadTextFilename = value; }
    }

    /// <summary>
    /// Remembers the last type passed to the setter; it is assigned even when the shared external
    /// lookup then fails.
    /// </summary>
    private string _absoluteRestoreRootPathStorageType = STORAGE_TYPE_CACHE;
    private string _absoluteResourceRootPath;
    /// <summary>
    /// Resolved lazily: while the path is empty, the type saved in PlayerPrefs is applied, falling
    /// back to cache. If the saved type is shared_external and no external directory is found, the
    /// path stays empty and the lookup is retried on the next access.
    /// </summary>
    public static string AbsoluteResourceRootPath {
        get {
            if( string.IsNullOrEmpty(instance._absoluteResourceRootPath) ) {
                string storageType = PlayerPrefs.GetString( "scenarioengine.resourcemanager.AbsoluteResourceRootPath" );
                if( string.IsNullOrEmpty(storageType) ) {
                    storageType = STORAGE_TYPE_CACHE;
                }

                SetAbsoluteResourceRootPathStorageType( storageType );
            }
            return instance._absoluteResourceRootPath;
        }
    }
    /// <summary>
    /// Maps the type to a directory and saves the type, not the directory, so the getter can
    /// rebuild the path in a later run. For shared_external the result is the external storage
    /// directory plus "/" and the Android package name from UniLibSettings. Returns false only when
    /// that directory is unavailable; then nothing is saved and the previous root path is kept.
    /// </summary>
    public static bool SetAbsoluteResourceRootPathStorageType( string type ) {
        instance._absoluteRestoreRootPathStorageType = type;
        if( type == STORAGE_TYPE_EXTERNAL ) {
            instance._absoluteResourceRootPath = Application.persistentDataPath;
            Debug.Log( "ResourceManager: change download resource[storage]: " + instance._absoluteResourceRootPath );
        } else if(type == STORAGE_TYPE_CACHE) {
            instance._absoluteResourceRootPath = Application.temporaryCachePath;
            Debug.Log( "ResourceManager: change download resource[cache]: " + instance._absoluteResourceRootPath );
        } else if(type == STORAGE_TYPE_SHARED_EXTERNAL) {
            string path = ObnedorTools.GetExternalStorageDirectory();
            if( !string.IsNullOrEmpty(path) ) {
                path = path + "/" + UniLibSettings.GetInstance().AndroidPackageName;
                instance._absoluteResourceRootPath = path;
            } else {
                Debug.Log( "ResourceManager: exteral storage dir failed" );
                return false;
            }
            Debug.Log( "ResourceManager: change download resource[shared external]: " + instance._absoluteResourceRootPath );
        } else {
            instance._absoluteResourceRootPath = type;
        }
        // Reached only after a root path was set, so a failed shared_external lookup leaves the
        // stored preference unchanged.
        PlayerPrefs.SetString( "scenarioengine.resourcemanager.AbsoluteResourceRootPath", type );
        PlayerPrefs.Save();

        return true;
    }

    private string _LoadAtlasFilename;
    public static string LoadAtlasFilename {
        get { return instance._LoadAtlasFilename; }
        private set { instance._LoadAtlasFilename = value; }
    }

    /// <summary>
    /// Images and sounds always come from the shared folder; only the scenario and utility paths
    /// vary by language.
    /// </summary>
    private string languagePathImage = "common/";
    private string languagePathSound = "common/";
    private string languagePathScenario = "jp/";


    /// <summary>
    /// コンストラクタ
    /// </summary>
    public ResourceManager() {
    }

    /// <summary>
    /// 初期化。
    /// </summary>
    public static void Initialize(System.Action callback) {
        Debugger.Log("location in resourcemanager", Setting.location);
        
        //現在の言語を取得する
        string type = ScenarioEngine.instance.Language;

        // Only English selects "en/"; Japanese and any other language fall back to "jp/". This
        // must run before the switch, since the script and utility paths are built from it.
        if(SystemLanguage.Japanese.ToString().Equals(type)) {
            instance.languagePathScenario = "jp/";
        } else if (SystemLanguage.English.ToString().Equals(type)) {
            instance.languagePathScenario = "en/";
        } else  {
            instance.languagePathScenario = "jp/";
        }
        
        switch (Setting.location) {
            case Setting.DataLocation.WindowsLocal:
                //ファイルのパスを取得する
                string execPath = GetExecPath();
                Debug.Log( "execPath: " + execPath );
                //パス情報が記載されているファイルがあるか確認する
                if (File.Exists(execPath + Setting.windowPath.pathList)) {
                    //パス情報の読み込み
                    string json = LoadText( execPath + Setting.windowPath.pathList );
                    // Keys are read in this fixed order, not JSON order, because imagePath,
                    // scriptPath, soundPath and utilPath need basePath, and the define and
                    // top-script names need utilityPath. A missing basePath leaves the others
                    // prefixed only by the language folder. With basePath "data/" and scriptPath
                    // "script/" the script path becomes "data/jp/script/".
                    Dictionary<string, object> d = Utility.DeserializeJson(json) as Dictionary<string, object>;
                    if (d.ContainsKey("basePath")) instance.basePath = d["basePath"] as string;
                    if (d.ContainsKey("imagePath")) instance.imagePath = instance.basePath + instance.languagePathImage + d["imagePath"];
                    if (d.ContainsKey("scriptPath")) instance.scriptPath = instance.basePath + instance.languagePathScenario + d["scriptPath"];
                    if (d.ContainsKey("soundPath")) instance.soundPath = instance.basePath + instance.languagePathSound + d["soundPath"];
                    if (d.ContainsKey("utilPath")) instance.utilityPath = instance.basePath + instance.languagePathScenario + d["utilPath"];
                    if (d.ContainsKey("defineFilename")) instance.defineFilename = instance.utilityPath + d["defineFilename"];
                    if (d.ContainsKey("topScriptFilename")) instance.topScriptFilename = instance.utilityPath + d["topScriptFilename"];
                    if (d.ContainsKey("firstScriptFilename")) instance.firstScriptFilename = d["firstScriptFilename"] as string;
                    if (d.ContainsKey("firstScriptPage")) instance.page = ObnedorTools.ToInt( d["firstScriptPage"], 0 );
                }
                break;
            // Paths come from fixed settings and follow the same base, language folder and
            // directory layout as the path list.
            case Setting.DataLocation.PhoneResource:
                //あらかじめ決まっているパスを使う
                instance.firstScriptFilename = Setting.phoneResourcePath.firstScriptFilename;
                instance.basePath = Setting.phoneResourcePath.basePath;
                instance.scriptPath = instance.basePath + instance.languagePathScenario + Setting.phoneResourcePath.scriptDir;
                instance.imagePath = instance.basePath + instance.languagePathImage + Setting.phoneResourcePath.imageDir;
                instance.utilityPath = instance.basePath + instance.languagePathScenario + Setting.phoneResourcePath.utilityDir;
                instance.defineFilename = instance.utilityPath + Setting.phoneResourcePath.defineFilename;
                instance.topScriptFilename = instance.utilityPath + Setting.phoneResourcePath.topScriptFilename;
                instance.soundPath = instance.basePath + instance.languagePathSound + Setting.phoneResourcePath.soundDir;
                break;
            case Setting.DataLocation.PhoneDownload:
                //あらかじめ決まっているパスを使う
                instance.firstScriptFilename = Setting.phoneDownloadPath.firstScriptFilename;
                instance.basePath = Setting.phoneDownloadPath.basePath;
                instance.scriptPath = instance.basePath + instance.languagePathScenario + Setting.phoneDownloadPath.scriptDir;
                instance.imagePath = instance.basePath + instance.languagePathImage + Setting.phoneDownloadPath.imageDir;
                instance.utilityPath = instance.basePath + instance.languagePathScenario + Setting.phoneDownloadPath.utilityDir;
                instance.defineFilename = instance.utilityPath + Setting.phoneDownloadPath.defineFilename;
                instance.topScriptFilename = instance.utilityPath + Setting.phoneDownloadPath.topScriptFilename;
                instance.soundPath = instance.basePath + instance.languagePathSound + Setting.phoneResourcePath.soundDir;
                break;
            // Only the sound directory is set here; the script, image and utility paths stay
            // empty.
            case Setting.DataLocation.PhoneSD:
                instance.soundPath = Setting.phoneSDPath.soundDir;
                break;
            default:
                // Any unlisted location loads sound from "Sound/" and leaves the other paths
                // empty.
                instance.soundPath = "Sound/";
                break;
        }

        // 定義ファイルをロードする
        ReloadUtilityFilies(callback);
    }
    /// <summary>
    /// 言語切り替わった際にユーティリティファイルを再読み込みする。
    /// </summary>
    private static void ReloadUtilityFilies(System.Action callback) {
        // In WindowsLocal and PhoneResource both LoadText calls finish synchronously, so the
        // define text is stored before the top script and the callback. The callback is tied only
        // to the top-script load, so it runs once, after topScript is set.
        LoadText(instance.defineFilename, delegate (string define) {
            instance.defineString = define.Replace("\\", "/");
        });
        LoadText(instance.topScriptFilename, delegate (string top) {
            instance.topScript = top.Replace("\\", "/");
            // Invoked without a null check, so Initialize needs a non-null callback.
            callback();
        });
    }

    /// <summary>
    /// 定義ファイルを参照用文字列で返却する。
    /// </summary>
    public static string GetDefine() {
        return instance.defineString;
    }

    /// <summary>
    /// スクリプト冒頭に実行するスクリプトの文字列を返却する。
    /// </summary>
    public static string GetTopScript() {
        return instance.topScript;
    }

    /// <summary>
    /// ゲーム開始時に読み込まれる最初のシナリオファイルを取得する
    /// </summary>
    /// <returns></returns>
    public static string GetFirstScriptFilename() {
        return instance.firstScriptFilename;
    }

    /// <summary>
    /// ゲーム開始時に読み込まれる最初のシナリオファイルを設定する
    /// </summary>
    /// <param name="filename"></param>
    public static void SetFirstScriptFilename(string filename) {
        instance.firstScriptFilename = filename;
    }

    /// <summary>
    /// フローチャートのファイル名を返す
    /// </summary>
    /// <param name="id"></param>
    /// <returns></returns>
    public static string GetFlowchartFilename(int id) {
        return string.Format(instance.flowchartFilename, id);
    }
    /// <summary>
    /// フローチャートタイトルのファイル名を返す
    /// </summary>
    /// <param name="id"></param>
    /// <returns></returns>
    public static string GetFlowchartTitleFilename(int id) {
        return string.Format(instance.flowchartTitleFilename, id);
    }

    /// <summary>
    /// エンディングリストのファイル名を返す
    /// </summary>
    /// <returns></returns>
    public static string GetEndlistFilename() {
        return instance.endlistFilename;
    }

    /// <summary>
    /// テクスチャファイルを読み込む
    /// </summary>
    public static void LoadTextureQueue( string fn, System.Action<Texture> callback) {
        // Every loader frees unreferenced assets and forces a garbage collection before loading,
        // so each call pays that cost.
        Resources.UnloadUnusedAssets();
        System.GC.Collect();
        
        Texture texture = new Texture();
        Texture2D texbuffer = new Texture2D(0,0);

        // fn is relative to the image directory built by Initialize.
        string imageFn = instance.imagePath + fn;
        Debugger.Log("load texture queue. filename is", imageFn);
        switch (Setting.location) {
            case Setting.DataLocation.WindowsLocal:
                // When the file is missing, the callback receives null.
                if ( File.Exists(imageFn) ) {
                    byte[] bytes = File.ReadAllBytes(imageFn);
                    texbuffer.LoadImage(bytes);
                    texture = texbuffer;
                    texture.wrapMode = TextureWrapMode.Clamp;
                    // The extension check uses the full name, so only files ending in ".png" get
                    // point filtering; others keep the default filter. Clamp wrapping is applied
                    // in both cases.
                    if (imageFn.EndsWith(".png")) {
                        texture.filterMode = FilterMode.Point;
                    }
                } else {
                    texture = null;
                    Debugger.Log("texture file not found");
                }
                break;
            case Setting.DataLocation.PhoneResource:
                // First tries the asset as an imported texture. If that fails, the same path is
                // loaded as a TextAsset and its raw bytes are decoded into a new ARGB32 texture
                // without mipmaps. If both fail, the callback gets null.
                texture = LoadFromResouces<Texture>(imageFn);
                if (texture == null) {
                    TextAsset bytesAsset = LoadFromResouces<TextAsset>(imageFn);
                    if (bytesAsset == null) {
                        Debugger.Log("texture file not found");
                    } else {
                        texbuffer = new Texture2D(0, 0, TextureFormat.ARGB32, false);
                        texbuffer.LoadImage(bytesAsset.bytes);
                        texture = texbuffer;
                        texture.wrapMode = TextureWrapMode.Clamp;
                        if (imageFn.EndsWith(".png")) {
                            texture.filterMode = FilterMode.Point;
                        }
                        Debugger.Log("load texture from bytes data", imageFn);
                    }
                } else {
                    Debugger.Log("load texture", imageFn);
                }
                break;
            case Setting.DataLocation.PhoneSD:
                break;
            case Setting.DataLocation.PhoneDownload:
                // The extension is tested before it is stripped: "bg/room.jpg" sets isBytes and
                // queues "bg/room". The loader owns the callback from here, so the return skips
                // the callback call below.
                int sep = imageFn.LastIndexOf('.');
                bool isBytes = imageFn.EndsWith(".bytes")||imageFn.EndsWith(".jpg");
                if (sep != -1) {
                    imageFn = imageFn.Substring(0, sep);
                }
                AssetBundleLoader.Queue(imageFn, callback, isBytes);
                return;
            default: break;
        }
        if (callback != null) {
            callback( texture );
        }
    }

    /// <summary>
    /// テキストファイルを読み込む
    /// </summary>
    /// <param name="filename	ファイル名</param>
    /// <returns></returns>
    public static string LoadText( string filename, System.Action<string> callback=null) {
        Resources.UnloadUnusedAssets();
        System.GC.Collect();

        Debugger.Log("load text. filename is", filename);
        int sep;

        string bufffer = string.Empty;
        switch (Setting.location)
        {
            case Setting.DataLocation.WindowsLocal:
                bufffer = ObnedorResourceTools.ReadTextFile(filename);
                if (bufffer == null) {
                    bufffer = string.Empty;
                    Debugger.Log("text file not found!", filename);
                    TextVRAM.addText("File Not Found!");
                    TextVRAM.addText(filename);
                }
                break;
            case Setting.DataLocation.PhoneResource:
                // Stores the name with its extension, then strips it because Resources paths have
                // none: "utility/define.txt" loads "utility/define".
                LoadTextFilename = filename;
                sep = filename.LastIndexOf('.');
                if (sep != -1) {
                    filename = filename.Substring(0, sep);
                }
                bufffer = ObnedorResourceTools.LoadResourceText(filename);
                if (bufffer == null){
                    bufffer = string.Empty;
                    Debugger.Log("text file not found!", filename);
                    TextVRAM.addText("File Not Found!");
                    TextVRAM.addText(filename);
                } else {
                    Debugger.Log("text file is", bufffer);
                }
                break;
            case Setting.DataLocation.PhoneDownload:
                LoadTextFilename = filename;
                sep = filename.LastIndexOf('.');
                if (sep != -1) {
                    filename = filename.Substring(0, sep);
                }
                // Returns empty at once; the text arrives later through the callback, and
                // ReturnTextBuffer is not updated.
                AssetBundleLoader.Queue(filename, callback);
                return string.Empty;
            case Setting.DataLocation.PhoneSD:
                break;
            default: break;
        }
        // The buffer and the value passed to the callback carry the same normalised text.
        ReturnTextBuffer = bufffer.Replace("\r\n", "\n");
        string ret = bufffer.Replace("\r\n", "\n");
        if (callback != null) {
            callback(ret);
        }

        return ReturnTextBuffer;
    }

    /// <summary>
    /// AssetBundleからテキストファイルを読み込む
    /// </summary>
    /// <param name="filename	ファイル名</param>
    /// <returns></returns>
    public static string LoadTextDownload(string filename, System.Action<string> callback) {
        Resources.UnloadUnusedAssets();
        System.GC.Collect();
        Debugger.Log("load text. filename is", filename);
        LoadTextFilename = filename;
        int sep = filename.LastIndexOf('.');
        if (sep != -1) {
            filename = filename.Substring(0, sep);
        }
        AssetBundleLoader.Queue(filename, callback);
        return string.Empty;
    }

    /// <summary>
    /// AssetBundleからアトラスを読み込む
    /// </summary>
    /// <param name="filename	ファイル名</param>
    /// <returns></returns>
    public static string LoadAtlasDownload(string filename, System.Action<UIAtlas> callback) {
        Resources.UnloadUnusedAssets();
        System.GC.Collect();

        Debugger.Log("load text. filename is", filename);
        LoadAtlasFilename = filename;
        int sep = filename.LastIndexOf('.');
        if (sep != -1) {
            filename = filename.Substring(0, sep);
        }
        AssetBundleLoader.Queue(filename, callback);
        return string.Empty;
    }
    /// <summary>
    /// スクリプトファイルを読み込む
    /// </summary>
    /// <param name="filename">ファイル名</param>
    /// <returns></returns>
    public static string LoadScript(string filename, System.Action<string> callback) {
        // Prefixes the language-specific script directory. The value returned is whatever
        // ReturnTextBuffer holds after the call, which under PhoneDownload is text from an earlier
        // synchronous load.
        LoadText(instance.scriptPath + filename, callback);
        return ReturnTextBuffer;
    }

    /// <summary>
    /// フローチャートのロード
    /// </summary>
    /// <param name="filename"></param>
    /// <returns></returns>
    public static string LoadFlowchart(string filename, System.Action<string> callback) {
        // Takes the name as given, with no directory prefix, such as a name from
        // GetFlowchartFilename. The returned ReturnTextBuffer is not changed by this call.
        LoadTextDownload(filename, callback);
        return ReturnTextBuffer;
    }

    /// <summary>
    /// タイトルアトラスのロード
    /// </summary>
    /// <param name="filename"></param>
    /// <returns></returns>
    public static string LoadFlowchartTitle(string filename, System.Action<UIAtlas> callback) {
        LoadAtlasDownload(filename, callback);
        // The atlas arrives through the callback; the string returned is the last text buffer.
        return ReturnTextBuffer;
    }

    /// <summary>
    /// エンディングリストのロード。CSVなのでフローチャートと同じ接続ルート
    /// </summary>
    /// <param name="filename"></param>
    /// <returns></returns>
    public static string LoadEndinglist(string filename, System.Action<string> callback) {
        // Uses the same download route as flowcharts.
        return LoadFlowchart(filename, callback);
    }

    /// <summary>
    /// サウンドファイルを読み込む
    /// </summary>
    /// <param name="fn"></param>
    /// <returns></returns>
    public static AudioClip LoadSound(string fn) {
        // WindowsLocal reads the file directly; every other location, PhoneDownload included, uses
        // Resources.Load with the extension removed. A missing clip is logged, and null is both
        // stored and returned.
        AudioClip soundbuffer = new AudioClip();

        string filename = instance.soundPath + fn;
        switch (Setting.location) {
            case Setting.DataLocation.WindowsLocal:
                soundbuffer = ObnedorResourceTools.ReadAudioClip(filename);
                break;
            case Setting.DataLocation.PhoneResource:
            case Setting.DataLocation.PhoneSD:
            case Setting.DataLocation.PhoneDownload:
            default:
                soundbuffer = LoadFromResouces<AudioClip>(filename);
                break;
        }
        if (soundbuffer == null) { Debugger.Log("file not found", filename); }
        ReturnAudioClip = soundbuffer;
        return ReturnAudioClip;
    }

    /// <summary>
    /// 初期スクリプトファイル名にページ番号の外部指定があるかどうか確認する
    /// </summary>
    /// <returns></returns>
    public static bool HasPage() {
        // A page counts as given only in WindowsLocal, and only when the path list or SetPage
        // changed it from -1.
        if (Setting.location != Setting.DataLocation.WindowsLocal) { return false; }
        if (instance.page == DEFAULT_PAGE_INDEX) { return false; }
        return true;
    }

    /// <summary>
    /// 初期スクリプトファイル名のページ番号を取得する
    /// </summary>
    /// <returns></returns>
    public static int GetPage() {
        // Other locations always report 0. In WindowsLocal this may return -1 when no page was
        // given, so callers check HasPage first.
        if (Setting.location != Setting.DataLocation.WindowsLocal) { return 0; }
        return instance.page;
    }

    /// <summary>
    /// 初期スクリプトファイル名のページ番号を設定する
    /// </summary>
    /// <returns></returns>
    public static void SetPage(int page) {
        // Ignored outside WindowsLocal.
        if (Setting.location != Setting.DataLocation.WindowsLocal) { return; }
        instance.page = page;
    }

    /// <summary>
    /// exeまでの相対パスを取得
    /// </summary>
    /// <returns></returns>
    public static string GetExecPath() {
        // Always empty, so paths built from it stay relative.
        return string.Empty;
    }
    
    /// <summary>
    /// フルパスでファイルを指定して、リソースを読み込む
    /// </summary>
    /// <param name="filename"></param>
    /// <returns></returns>
    private static Type LoadFromResouces<Type>(string filename) 
        where Type : UnityEngine.Object
    {
        //拡張子を外す
        int sep = filename.LastIndexOf('.');
        if (sep != -1) {
            filename = filename.Substring(0, sep);
        }
        // The extension is stripped because Resources paths omit it. A missing asset, or one that
        // is not of the requested type, yields null.
        return Resources.Load(filename, typeof(Type)) as Type;
    }



    /// <summary>
    /// ファイルまでの絶対パスからpath部分のみを取り出す
    /// </summary>
    /// <param name="fullpath"></param>
    static int getLastSeparator(string fullpath) {
        //最後のスラッシュの位置を得る（Windows, Unix両対応）
        int posUnix = fullpath.LastIndexOf("/");
        // Takes the later of the last "/" and the last ":", so "C:/data/a.txt" gives 7 from the
        // slash. Backslashes are not treated as separators, and with neither character present the
        // result is -1.
        int posWin = fullpath.LastIndexOf(":");
        int pos = 0;
        if (posUnix > posWin) pos = posUnix;
        else pos = posWin;

        return pos;
    }
    static string getPathFromFullpath(string fullpath) {
        // "C:/data/a.txt" gives "C:/data", dropping the separator.
        return fullpath.Substring(0, getLastSeparator(fullpath));
    }
    static string getFilenameFromFullpath(string fullpath) {
        // Skips the separator: "C:/data/a.txt" gives "a.txt". With no separator the whole string
        // is returned.
        return fullpath.Substring(getLastSeparator(fullpath) + 1);
    }
}
}
