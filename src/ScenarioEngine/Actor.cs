using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;
using ScenarioEngine.Plugin;

namespace ScenarioEngine {
    /// <summary>
    /// Runs a parsed script token by token through plugins. It switches between skip-to-page and
    /// normal states.
    /// </summary>
    public class Actor {
        public struct SystemOption {
            public bool isSkipToSavePage;
            public bool isAutoSave;
            public bool isAlreadyRead;

            public SystemOption(bool isSkipToSavePage, bool isAutoSave, bool isAlreadyRead) {
                this.isSkipToSavePage = isSkipToSavePage;
                this.isAutoSave = isAutoSave;
                this.isAlreadyRead = isAlreadyRead;
            }

            /// <summary>
            /// The struct is copied on assignment anyway. Callers get a snapshot that cannot change
            /// systemOption.
            /// </summary>
            public SystemOption Clone() {
                return new SystemOption(
                    isSkipToSavePage,
                    isAutoSave,
                    isAlreadyRead
                );
            }
        }

        private class ListenerInfo {
            public ListenerInfo(System.Action<Dictionary<string, string>> callback, bool isOnce) {
                this.callback = callback;
                this.isOnce = isOnce;
            }

            public System.Action<Dictionary<string, string>> callback { get; private set; }
            public bool isOnce { get; private set; }
        }

        private State state;
        private Parser parser;
        private List<Parser.Token> tokens;
        private System.Action onLoadingFinished;
        private bool panelRefreshDirty;
        private UIPanel uipanel;
        private Dictionary<string, List<ListenerInfo>> prePlugins = new Dictionary<string, List<ListenerInfo>>();
        private Dictionary<string, List<ListenerInfo>> postPlugins = new Dictionary<string, List<ListenerInfo>>();
        private Dictionary<string, Plugin.Plugin> plugins = new Dictionary<string, Plugin.Plugin>();
        /// <summary>
        /// Defaults: no skip-to-page, autosave on, already-read on. Start overwrites all three.
        /// </summary>
        private SystemOption systemOption = new SystemOption(false, true, true);
        public bool isForceTextSkip { get; set; }
        private bool isTopScript = true;
        private List<Plugin.Plugin> SkipCallbackPlugins = new List<Plugin.Plugin>();
        public History history { get; private set; }

        public bool isStopUntilTouch { get { return state.isStopUntilTouch; } }
        /// <summary>
        /// Also reports skipping until the first script has loaded and been parsed.
        /// </summary>
        public bool isSkip { get { return state.isSkip || !isInitialized; } }
        /// <summary>
        /// The getter reads BGM only. The setter keeps SE in step with it.
        /// </summary>
        public bool mute { get { return BGMPlayer.mute; } set { BGMPlayer.mute = value; SEPlayer.mute = value; } }
        public bool isInitialized { get; private set; }
        /// <summary>
        /// True whenever no callback is pending, including when none was ever set.
        /// </summary>
        public bool isLoadingFinished { get { return onLoadingFinished == null; } }
        public bool isForceStopSkip { get; set; }

        public Parser GetParser() {
            return parser;
        }

        public SystemOption GetSystemOptionClone() {
            return systemOption.Clone();
        }

        public void SetLoadingFinishCallback(System.Action callback) {
            onLoadingFinished = callback;
        }

        public void OnLoadingFinished() {
            if(onLoadingFinished != null) {
                onLoadingFinished();
                // The callback is cleared after it runs, so it fires at most once per
                // SetLoadingFinishCallback.
                onLoadingFinished = null;
            }
        }

        public UIPanel GetUIPanel() {
            // このGameObjectがキャッシュ対象ではないため、load前に参照しておく
            // 別の何かから参照されるなら、キャッシュされてしまう可能性があるので注意
            if(uipanel == null) {
                var root = LayerManager.GetRootLayer();
                if(root == null) {
                    return null;
                }
                // Walks up from the root layer to the nearest UIPanel, checking the root itself
                // first. The result is cached, and null is returned while no root layer exists.
                for(var tmp = root.transform; uipanel == null && tmp != null; tmp = tmp.parent) {
                   uipanel = tmp.GetComponent<UIPanel>();
                }
            }

            return uipanel;
        }

        public void Start(Parser parser, bool autoSaveEnable = true, bool alreadyReadEnable = true) {
            this.parser = parser;
            isInitialized = false;
            // The stop counters are static and shared by every State, so Reset clears stops left
            // over from any earlier run.
            this.state = new LoopState(this);
            this.state.Reset();
            systemOption.isSkipToSavePage = false;
            systemOption.isAutoSave = autoSaveEnable;
            systemOption.isAlreadyRead = alreadyReadEnable;
            Character.Reserve(Setting.text.reserveCount);
            Character.alphanumeric = Setting.text.alphanumeric;
            Character.isAlphanumericHalf = Setting.text.isAlphanumericHalf;
            Character.isAlphanumericHalfSize = Setting.text.isAlphanumericHalfSize;
            SetCurrentState();
            // Must come after the state reset, because it may replace the state with a SkipState.
            SetFirstScript();
        }

        private void SetFirstScript() {
            var script = string.Empty;
            // When ResourceManager has a page, it overrides the saved autosave script and page.
            if(ResourceManager.HasPage()) {
                SaveData.autosave.script = ResourceManager.GetFirstScriptFilename();
                SaveData.autosave.page = ResourceManager.GetPage();
            }
            Debug.Log("SetFirstScript script: " + SaveData.autosave.script + " page: " + SaveData.autosave.page);
            if(SaveData.HasAutosaveScript()) {
                script = SaveData.autosave.script;
                // Page 1 needs no skipping. Any later page first fast-forwards through a
                // SkipState.
                if(SaveData.autosave.page > 1) {
                    this.state = new SkipState(this, SaveData.autosave.page);
                    SaveData.isSkip = true;
                    systemOption.isSkipToSavePage = true;
                }
            }
            else {
                script = ResourceManager.GetFirstScriptFilename();
            }

            NextScript(script);
        }

        public void NextScript(string scriptFilename) {
            // StopAnalyze adds one stop. The load callback's StartAnalyze removes it, so nothing
            // runs while the script loads.
            StopAnalyze();
            currentScriptFilename = scriptFilename;
            ResourceManager.LoadScript(scriptFilename, delegate(string script) {
                // 目次を0P目に読み込む間だけ先頭ページのスクリプトをconcatして0P目をすぐに読み終わるようにする
                var top = string.Empty;
                // The top script is prepended only on the first load of this Actor. The fontmap
                // below still uses just the loaded script.
                if(isTopScript) {
                    isTopScript = false;
                    top += ResourceManager.GetTopScript();
                }
                tokens = parser.Analyze(top + script);
                if(systemOption.isAutoSave) {
                    // Runs after parsing, because the saved preview is read from the new tokens.
                    SaveData.SetScript(scriptFilename, GetNextPageString());
                }
                isInitialized = true;
                Character.CreateFontmap((int) (Setting.text.size * StateController.fontSizeCoefficient), script);
                ResourcePoolManager.Clear(StateController.GetTextureNames());
                StartAnalyze();
            });
        }

        public void SetCurrentState() {
            var step = Setting.textSet["def"];
            LayerManager.SetCurrentNameLayer(step.nameLayer);
            LayerManager.SetCurrentTextLayer(step.textLayer);
            // Name and text both start with the first configured color. The "def" text set must
            // exist.
            StateController.nameColor = Setting.color.First().Value;
            StateController.textColor = Setting.color.First().Value;
        }

        public void StartAnalyze() {
            state.Start();
        }

        public void StartAnalyzeWithTouch() {
            state.StartWithTouch();
        }

        public void Update() {
            state.Update();
        }

        public void StopAnalyze() {
            state.Stop();
        }

        public void StopAnalyzeUntilTouch() {
            state.StopUntilTouch();
        }

        public void StartSkip() {
            // Same counter as StartAnalyze and StopAnalyze; skip has no counter of its own.
            state.Start();
        }

        public void StopSkip() {
            state.Stop();
        }

        public void SetUIPanelRefresh() {
            panelRefreshDirty = true;
        }

        private void CheckUIPanelRefresh() {
            if(panelRefreshDirty) {
                Debug.Log(string.Format("[{0}] : Actor.CheckUIPanelRefresh() : true", Time.frameCount));
                // Only the first non-null panel in UIPanel.list is refreshed.
                if(UIPanel.list != null && UIPanel.list.Count > 0) {
                    foreach(var panel in UIPanel.list) {
                        if(panel == null) {
                            continue;
                        }
                        panel.Refresh();
                        break;
                    }
                }
            }
            // The flag is cleared even when no panel was found.
            panelRefreshDirty = false;
        }

        public Parser.Token NextToken() {
            // Consumes the head token. It throws when the list is empty, so callers rely on the
            // End token to stop first.
            var token = tokens[0];
            tokens.RemoveAt(0);
            return token;
        }

        public List<Parser.Token> GetTokenList() {
            return new List<Parser.Token>(tokens);
        }

        /// <summary>
        /// Looks ahead without consuming. Returns the first ChapterController token, or null if End
        /// or a PageClear comes first. GetPlugin here may create plugins as a side effect.
        /// </summary>
        private Parser.Token GetNextChapterPointToken() {
            if(tokens == null || tokens.Count == 0) {
                return null;
            }

            foreach(var token in tokens) {
                if(token.type == Parser.TokenType.End) {
                    return null;
                }
                var plugin = GetPlugin(token);
                if(plugin == null) {
                    continue;
                }
                if(plugin.GetType() == typeof(PageClear)) {
                    // 最初のチャプターポイント発見前に1pが見つかったので、章は変遷しない。
                    return null;
                }
                if(plugin.GetType() == typeof(ChapterController)) {
                    return token;
                }
            }
            return null;
        }

        /// <summary>
        /// Non-consuming. The target token is excluded, and the whole remainder is returned if the
        /// target never appears.
        /// </summary>
        public List<Parser.Token> GetNextTokensUntilTargetCommand(string className) {
            var list = new List<Parser.Token>();
            foreach(var token in tokens) {
                if(token.className.Equals(className)) {
                    break;
                }
                list.Add(token);
            }
            return list;
        }

        /// <summary>
        /// Consuming. The target or End token is included as the last item.
        /// </summary>
        public List<Parser.Token> GetNextTokensUntilTargetCommandWithChange(string className) {
            var list = new List<Parser.Token>();
            while(true) {
                var token = NextToken();
                list.Add(token);
                if(token.className.Equals(className)) {
                    break;
                }
                if(token.type == Parser.TokenType.End) {
                    break;
                }
            }
            return list;
        }

        public void InsertTokensNext(List<Parser.Token> tokens) {
            // Prepends: the given tokens run before everything already queued.
            this.tokens =
                tokens
                .Concat(this.tokens)
                .ToList();
        }

        public string GetNextTextString() {
            foreach(var token in tokens) {
                if(token.className == "Text") {
                    return token.option["def"];
                }
            }
            return string.Empty;
        }

        /// <summary>
        /// Builds a preview of text up to the next PageClear. Leading PageClears are skipped while
        /// nothing is collected. Example: PageClear, Text "ab", LineBreak, Text "c", PageClear
        /// gives "ab\nc".
        /// </summary>
        public string GetNextPageString() {
            var sb = new StringBuilder();
            string prevMultiText = null;
            foreach(var token in tokens) {
                if(token.className == "Text") {
                    sb.Append(token.option["def"]);
                }
                else if(token.className == "MultiText") {
                    // A MultiText is skipped when its sourceCommand has "/" or it repeats the
                    // previous MultiText's text. Each one kept ends with a newline.
                    if(!token.option["sourceCommand"].Contains("/") && prevMultiText != token.option["def"]) {
                        prevMultiText = token.option["def"];
                        sb.Append(prevMultiText);
                        sb.Append("\n");
                    }
                }
                else if(token.className == "Selection") {
                    if(token.option.ContainsKey("def")) {
                        sb.Append("Selection ");
                    }
                    else {
                        sb.Append("<" + token.option["txt"] + "> ");
                    }
                }
                else if(token.className == "LineBreak") {
                    sb.Append("\n");
                }
                else if(token.className == "PageClear") {
                    if(sb.Length == 0) {
                        continue;
                    }
                    break;
                }
            }
            return sb.ToString();
        }

        public void StartWaitLoop(float time) {
            StopAnalyze();
            // Stop first, so the delayed Start cancels this stop and no other.
            Utility.Delay(time, delegate(){
                StartAnalyze();
            });
        }

        public List<AudioSource> GetSounds() {
            var root = LayerManager.GetRootLayer();
            var sounds = root.GetComponentsInChildren<AudioSource>();
            return sounds.ToList();
        }

        public void AddSkipCallback(Plugin.Plugin plugin) {
            // Each plugin is kept once, moved to the end, so the order reflects the last skip of
            // each.
            if(SkipCallbackPlugins.Contains(plugin)) {
                SkipCallbackPlugins.Remove(plugin);
            }
            SkipCallbackPlugins.Add(plugin);

        }

        public void RegisterPrePlugin(string pluginName, System.Action<Dictionary<string, string>> callback) {
            // Without isOnce, listeners are one-shot and removed after their first call.
            RegisterPlugin(prePlugins, pluginName, callback, true);
        }

        public void RegisterPostPlugin(string pluginName, System.Action<Dictionary<string, string>> callback) {
            RegisterPlugin(postPlugins, pluginName, callback, true);
        }

        public void RegisterPrePlugin(string pluginName, System.Action<Dictionary<string, string>> callback, bool isOnce) {
            RegisterPlugin(prePlugins, pluginName, callback, isOnce);
        }

        public void RegisterPostPlugin(string pluginName, System.Action<Dictionary<string, string>> callback, bool isOnce) {
            RegisterPlugin(postPlugins, pluginName, callback, isOnce);
        }

        private void RegisterPlugin(Dictionary<string, List<ListenerInfo>> listeners, string pluginName, System.Action<Dictionary<string, string>> callback, bool isOnce) {
            if(!listeners.ContainsKey(pluginName)) {
                listeners[pluginName] = new List<ListenerInfo>();
            }
            listeners[pluginName].Add(new ListenerInfo(callback, isOnce));
        }

        public bool RemovePrePlugin(string pluginName, System.Action<Dictionary<string, string>> callback) {
            return RemovePlugin(prePlugins, pluginName, callback);
        }

        public bool RemovePostPlugin(string pluginName, System.Action<Dictionary<string, string>> callback) {
            return RemovePlugin(postPlugins, pluginName, callback);
        }

        private bool RemovePlugin(Dictionary<string, List<ListenerInfo>> listeners, string pluginName, System.Action<Dictionary<string, string>> callback) {
            if(!listeners.ContainsKey(pluginName)) {
                return false;
            }
            foreach(var item in listeners[pluginName]) {
                // Only the first matching callback is removed. Returning at once keeps the foreach
                // from continuing over the changed list.
                if(item.callback == callback) {
                    listeners[pluginName].Remove(item);
                    if(listeners[pluginName].Count == 0) {
                        listeners.Remove(pluginName);
                    }
                    return true;
                }
            }
            return false;
        }

        private void DoPrePlugin(string pluginName, Dictionary<string, string> option) {
            DoPlugin(prePlugins, pluginName, option);
        }

        private void DoPostPlugin(string pluginName, Dictionary<string, string> option) {
            DoPlugin(postPlugins, pluginName, option);
        }

        private void DoPlugin(Dictionary<string, List<ListenerInfo>> listeners, string pluginName, Dictionary<string, string> option) {
            if(!listeners.ContainsKey(pluginName)) {
                return;
            }

            var i = 0;
            // Count is re-read each pass, so listeners added during a callback run in this same
            // pass.
            while(i < listeners[pluginName].Count) {
                var item = listeners[pluginName][i];
                item.callback(option);
                if(item.isOnce) {
                    listeners[pluginName].Remove(item);
                }
                else {
                    // Advance only when the item stays, since removing a one-shot shifts the next
                    // item into index i.
                    i++;
                }
            }
            if(listeners[pluginName].Count == 0) {
                listeners.Remove(pluginName);
            }
        }

        private Plugin.Plugin GetPlugin(Parser.Token token) {
            // Each className gets one plugin instance, created on first use and reused for every
            // later token.
            if(!plugins.ContainsKey(token.className)) {
                var plugin = PluginFactory.Create(token.className, this);
                plugins.Add(token.className, plugin);
            }
            var t = plugins[token.className];
            if(t == null) {
                Debugger.Exception("plugin is not defined");
            }
            return t;
        }

        public Plugin.Plugin GetPlugin(string className) {
            // Looks in the cache only. Returns null for a plugin no token has created yet.
            if(plugins != null && plugins.ContainsKey(className)) {
                return plugins[className];
            }
            return null;
        }

        public T GetPlugin<T>() where T : Plugin.Plugin {
            var typeString = typeof(T).ToString();
            if(string.IsNullOrEmpty(typeString)) {
                return null;
            }
            
            // The key is the last dotted segment of the full type name, e.g.
            // "ScenarioEngine.Plugin.PageClear" gives "PageClear".
            var splitedTypeString = typeString.Split('.');
            if(splitedTypeString.Length == 0) {
                return null;
            }

            var plugin = GetPlugin(splitedTypeString[splitedTypeString.Length - 1]);

            return plugin as T;
        }

        private string currentScriptFilename = string.Empty;
        public string getCurrentScriptFilename(){
            return currentScriptFilename;
        }

        private abstract class State {
            /// <summary>
            /// Static, so the counts carry over when actor.state is replaced. A Stop made in one
            /// state can be released by Start in the next.
            /// </summary>
            protected static int count = 0;
            protected Actor actor;
            protected static int touchCount;

            public State(Actor actor) {
                this.actor = actor;
            }

            /// <summary>
            /// Counted rather than boolean: every Stop needs its own Start, e.g. two Stops and one
            /// Start stay stopped.
            /// </summary>
            public bool isStop { get { return count > 0 || touchCount > 0; } }
            public bool isStopUntilTouch { get { return touchCount > 0; } }
            public virtual bool isSkip { get { return true; } }

            public void Update() {
                if(count == 0 && touchCount == 0) {
                    _Update();
                }
            }

            public void Start() {
                // Clamped at zero, so surplus Starts do not cancel a later Stop in advance.
                count--;
                if(count < 0) {
                    count = 0;
                }
            }

            public void StartWithTouch() {
                touchCount--;
                if(touchCount < 0) {
                    touchCount = 0;
                }
            }

            public void Stop() {
                count++;
            }

            public void StopUntilTouch() {
                touchCount++;
            }

            public void Reset() {
                count = 0;
                touchCount = 0;
            }

            protected virtual void _Update() {
            }
        }

        private class SkipState : State {
            private int skipPage;
            private Analyzer analyzer = new Analyzer("SkipState");

            public SkipState(Actor actor, int skipPage) : base(actor) {
                this.skipPage = skipPage;
                Debugger.Log("SkipState");
            }

            protected override void _Update() {
                // Plugins may call Stop during Skip, which pauses the loop until a later Update
                // after the matching Start.
                while(!isStop) {
                    var token = actor.NextToken();
                    if(token.type == Parser.TokenType.End) {
                        Debugger.Log("token end.");
                        StopUntilTouch();
                        return;
                    }
                    var p = actor.GetPlugin(token);
                    actor.DoPrePlugin(token.className, token.option);
                    Debugger.Log("Skip plugin [" + token.className + "]", token.option);
                    p.Skip(token.option, actor.systemOption);
                    actor.AddSkipCallback(p);
                    actor.DoPostPlugin(token.className, token.option);

                    // Skipping ends once the saved page is reached or skip is force-stopped.
                    // Chapter checks run only on a normal finish.
                    if(skipPage <= SaveData.pageOnSkip || actor.isForceStopSkip) {
                        if(!actor.isForceStopSkip) {
                            CheckChapter();
                        }
                        actor.isForceStopSkip = false;
                        actor.state = new SkipEndState(actor);
                        analyzer.Set("finish!");
                        // Runs the new SkipEndState in this same frame. The break leaves the
                        // replaced state's loop.
                        actor.Update();
                        break;
                    }
                }
            }

            private void CheckChapter() {
                var token = actor.GetNextChapterPointToken();
                if(token == null) {
                    return;
                }
                var plugin = actor.GetPlugin(token);
                if(plugin == null) {
                    return;
                }
                var c = plugin as ChapterController;
                if(c != null) {
                    var flagName = c.GetFlagName(token.option);
                    if(!string.IsNullOrEmpty(flagName) && SaveData.autosave.flags.ContainsKey(flagName)) {
                        // A chapter whose flag is already in the autosave gets marked for forced
                        // skipping.
                        token.option["forceskip"] = "yes";
                    }
                }
            }
        }

        private class SkipEndState : State {
            private Analyzer analyzer = new Analyzer("SkipEndState");

            public SkipEndState(Actor actor) : base(actor) {
                Debugger.Log("SkipEndState");
            }

            protected override void _Update() {
                // Sort WarpingEffect to the top. This make other effect become side-effect.
                // In another word, final effect become before bevore skip effect.
                actor.SkipCallbackPlugins.Sort((A, B) => {
                    if(A.GetType() == B.GetType()) {
                        return 0;
                    }
                    if(A.GetType() == typeof(WarpingEffect)) {
                        return -1;
                    }
                    if(B.GetType() == typeof(WarpingEffect)) {
                        return 1;
                    }
                    return 0;
                });
                while(!isStop) {
                    if(actor.SkipCallbackPlugins.Count != 0) {
                        var p = actor.SkipCallbackPlugins[0];
                        Debugger.Log("callback on finished skip", p);
                        actor.SkipCallbackPlugins.RemoveAt(0);
                        // Removed before the call, so a plugin that stops the state is not called
                        // again on resume.
                        p.OnSkipFinish();
                    }
                    if(actor.SkipCallbackPlugins.Count == 0) {
                        // Stop holds the actor until the delayed switch. The Start inside releases
                        // this stop through the shared static count.
                        Stop();
                        Utility.Delay(delegate() {
                            actor.state = new LoopState(actor);
                            actor.systemOption.isSkipToSavePage = false;
                            SaveData.isSkip = false;
                            Start();
                        });
                        analyzer.Set("finish!");
                        break;
                    }
                }
            }
        }

        private class LoopState : State {
            public LoopState(Actor actor) : base(actor) {
                Debugger.Log("LoopState");
            }

            public override bool isSkip { get { return false; } }

            protected override void _Update() {
                while(!isStop) {
                    var token = actor.NextToken();
                    // システム系を除いて一番最初に出てくるコマンドで、ローディング終了とみなす
                    if(!actor.isLoadingFinished) {
                        bool endLoading = false;
                        switch(token.className) {
                            case "TouchController":
                            case "MultiText":
                            case "FadeOut":
                            case "FadeIn":
                            case "CrossFade":
                            case "ScrollFade":
                            case "PageClear":
                            case "AutoSave":
                            case "Text":
                                endLoading = true;
                                break;
                        }
                        if(endLoading) {
                            actor.OnLoadingFinished();
                        }
                    }
                    if(token.type == Parser.TokenType.End) {
                        Debugger.Log("token end.");
                        // An End token waits for a touch. Returning here also skips the panel
                        // refresh below.
                        StopUntilTouch();
                        return;
                    }
                    var p = actor.GetPlugin(token);
                    actor.DoPrePlugin(token.className, token.option);
                    Debugger.Log("Do plugin [" + token.className + "]", token.option);
                    p.Do(token.option, actor.systemOption);
                    actor.DoPostPlugin(token.className, token.option);
                }
                // Runs once the loop has stopped, so many SetUIPanelRefresh calls in one pass give
                // one refresh.
                actor.CheckUIPanelRefresh();
            }
        }
    }
}
