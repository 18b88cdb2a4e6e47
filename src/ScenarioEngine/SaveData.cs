/*
 * Holds static save state in two parts: system data and an autosave of the current script and
 * page. Initialize must run first, because it resets both parts and reads the JSON. SetScript and
 * ToNextPage change the page and then call Save, which stamps title and time and sends jsonString
 * to the listener unless isSkip is set.
 */
using System;
using System.Collections.Generic;

namespace ScenarioEngine
{
/// <summary>
/// シナリオエンジンのセーブデータ。
/// 更新するとScenarioEngine.saveDataListenerにjson文字列で知らせる。
/// </summary>
public static class SaveData {
    private const string SYSTEM = "system";
    private const string AUTOSAVE = "autosave";
    private const string TIME_FORMAT = "MM/dd HH:mm";

    /// <summary>
    /// システム全体のデータ
    /// </summary>
    public class SystemData {
        public int chapter;
        public int paragraph;
        public Dictionary<string, string> flags = new Dictionary<string, string>();
    }

    /// <summary>
    /// オートセーブのデータ(再生中のスクリプトとページ)
    /// </summary>
    public class AutoSaveData : SystemData {
        public string script = string.Empty;
        /// <summary>
        /// Pages count from 1, and SetScript resets to 1.
        /// </summary>
        public int page = 1;
        public string title = string.Empty;
        public string time = string.Empty;
    }

    public static SystemData system { get; private set; }
    public static AutoSaveData autosave { get; private set; }
    public static string saveNamespace { get; private set; }

    /// <summary>
    /// セーブしたページまでスキップしている最中かどうか(その間は知らせない)
    /// </summary>
    public static bool isSkip { get; set; }

    /// <summary>
    /// スキップ中に進んだページ
    /// </summary>
    public static int pageOnSkip { get { return autosave.page; } }

    /// <summary>
    /// Output shape: {"system":{chapter,paragraph,flags},
    /// &lt;saveNamespace&gt;:{"autosave":{chapter,paragraph,flags,script,page,title,time}}}.
    /// </summary>
    public static string jsonString {
        get {
            var json = new Dictionary<string, object>();
            json[SYSTEM] = ToDictionary(system);
            var autosaveDictionary = ToDictionary(autosave);
            autosaveDictionary["script"] = autosave.script;
            autosaveDictionary["page"] = autosave.page;
            autosaveDictionary["title"] = autosave.title;
            autosaveDictionary["time"] = autosave.time;
            var ns = new Dictionary<string, object>();
            ns[AUTOSAVE] = autosaveDictionary;
            json[saveNamespace] = ns;
            return MiniJSON.Json.Serialize(json);
        }
    }

    /// <summary>
    /// {"system":{chapter, paragraph, flags}, "autosave":{chapter, paragraph, script, page, title, time, flags}} から読み込む
    /// </summary>
    public static void Initialize(string ns, string json) {
        saveNamespace = ns;
        isSkip = false;
        system = new SystemData();
        autosave = new AutoSaveData();

        // Anything that is not a JSON object yields an empty dictionary, which leaves the defaults
        // in place.
        var data = Utility.JsonToDictionary<object>(Utility.DeserializeJson(json));
        if (data.ContainsKey(SYSTEM)) {
            Read(system, Utility.JsonToDictionary<object>(data[SYSTEM]));
        }
        if (data.ContainsKey(AUTOSAVE)) {
            var dic = Utility.JsonToDictionary<object>(data[AUTOSAVE]);
            Read(autosave, dic);
            if (dic.ContainsKey("script")) autosave.script = (string)dic["script"];
            // Convert.ToInt32 is used because MiniJSON returns numbers as long or double.
            if (dic.ContainsKey("page")) autosave.page = Convert.ToInt32(dic["page"]);
            if (dic.ContainsKey("title")) autosave.title = (string)dic["title"];
            if (dic.ContainsKey("time")) autosave.time = (string)dic["time"];
        }
    }

    public static bool HasAutosaveScript() {
        return !string.IsNullOrEmpty(autosave.script);
    }

    /// <summary>
    /// 新しいスクリプトの1ページ目にする
    /// </summary>
    /// <param name="script">スクリプトファイル名</param>
    /// <param name="text">最初のページの文章</param>
    public static void SetScript(string script, string text) {
        autosave.script = script;
        autosave.page = 1;
        Save(text);
    }

    /// <summary>
    /// 次のページに進める
    /// </summary>
    /// <param name="text">次のページの文章</param>
    public static void ToNextPage(string text) {
        // The page advances even during skip, where Save returns early, so pageOnSkip tracks
        // progress without notifying.
        autosave.page++;
        Save(text);
    }

    private static void Save(string text) {
        if (isSkip) {
            return;
        }
        autosave.title = text;
        // Local time as month/day hour:minute, with no year.
        autosave.time = DateTime.Now.ToString(TIME_FORMAT);
        if (ScenarioEngine.saveDataListener != null) {
            ScenarioEngine.saveDataListener.OnSaveDataUpdate(jsonString);
        }
    }

    private static void Read(SystemData data, Dictionary<string, object> dic) {
        if (dic.ContainsKey("chapter")) data.chapter = Convert.ToInt32(dic["chapter"]);
        if (dic.ContainsKey("paragraph")) data.paragraph = Convert.ToInt32(dic["paragraph"]);
        // Replaces the flags dictionary wholesale; each value is cast to string, so a non-string
        // value throws InvalidCastException.
        if (dic.ContainsKey("flags")) data.flags = Utility.JsonToDictionary<string>(dic["flags"]);
    }

    private static Dictionary<string, object> ToDictionary(SystemData data) {
        var dic = new Dictionary<string, object>();
        dic["chapter"] = data.chapter;
        dic["paragraph"] = data.paragraph;
        // The live flags dictionary is stored and serialized as it is.
        dic["flags"] = data.flags;
        return dic;
    }
}
}
