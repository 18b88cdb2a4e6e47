// Stand-in for UnityEngine (Unity engine API): the host side of the engine (player loop, scenes, input) — not Unity API.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
	/// <summary>What the host program (example, tests) drives: frames, scenes, input, log.</summary>
	public static class Host
	{
		/// <summary>Frames per second of the fixed frame time (Time.deltaTime = 1/fps).</summary>
		public static int fps = 60;
		/// <summary>Builds the named scene after Application.LoadLevel cleared the old one; false = unknown scene.</summary>
		public static Func<string, bool> SceneBuilder;
		/// <summary>Every Debug line, as "Log: ...", "Warning: ...", "Error: ...", "Exception: ...".</summary>
		public static readonly List<string> Log = new List<string>();
		/// <summary>Set by Application.Quit.</summary>
		public static bool quitRequested;
		public static RuntimePlatform platform = RuntimePlatform.WindowsPlayer;
		public static NetworkReachability internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
		public static int screenWidth = 1280, screenHeight = 720;
		/// <summary>Folder of persistentDataPath (temporaryCachePath is its "cache" subfolder).</summary>
		public static string dataPath = "./userdata";
		/// <summary>Scene names by build index, for Application.LoadLevel(int).</summary>
		public static string[] levelNames = new string[0];
		/// <summary>Echo Debug lines to stderr.</summary>
		public static bool echoLog = true;

		internal static readonly List<GameObject> roots = new List<GameObject>();
		internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
		static readonly List<KeyValuePair<Object, float>> destroyQueue = new List<KeyValuePair<Object, float>>();
		static string pendingLevel;
		static readonly HashSet<KeyCode> keysNext = new HashSet<KeyCode>();

		// ---------------- host API ----------------

		/// <summary>Destroys everything, clears caches, input, log and time; dataPath null keeps the current one.</summary>
		public static void Reset(string dataPath)
		{
			foreach (GameObject go in roots.ToArray()) DestroyNow(go);
			roots.Clear(); coroutines.Clear(); destroyQueue.Clear();
			pendingLevel = null;
			keysNext.Clear(); Input.Clear();
			if (dataPath != null) Host.dataPath = dataPath;
			PlayerPrefs.ClearCache();
			Resources.ClearCache();
			Application.Reset();
			Random.Reset();
			Time.Reset();
			Log.Clear();
			quitRequested = false;
		}

		/// <summary>Runs one frame of the player loop.</summary>
		public static void Frame()
		{
			Time.Advance(1f / fps);
			Input.NextFrame(keysNext);
			keysNext.Clear();

			List<MonoBehaviour> live = LiveBehaviours();
			foreach (MonoBehaviour mb in live)
				if (!mb.started && mb.isActiveAndEnabled) { mb.started = true; Messages.Call(mb, "Start"); }
			foreach (MonoBehaviour mb in live)
				if (mb.started && mb.isActiveAndEnabled) Messages.Call(mb, "Update");
			foreach (Coroutine co in coroutines.ToArray())
				if (!co.done && co.Ready()) co.Step();
			foreach (MonoBehaviour mb in LiveBehaviours())
				if (mb.started && mb.isActiveAndEnabled) Messages.Call(mb, "LateUpdate");

			foreach (var item in destroyQueue.ToArray())
				if (Time.time >= item.Value) { destroyQueue.Remove(item); DestroyNow(item.Key); }
			if (pendingLevel != null)
			{
				string level = pendingLevel;
				pendingLevel = null;
				LoadLevelNow(level);
			}
		}

		public static void Frames(int n) { for (int i = 0; i < n; i++) Frame(); }

		/// <summary>Puts a scene's manager component on a placeholder object (its empty object fields get placeholders).</summary>
		public static Component CreateSceneObject(string name, Type managerType)
		{
			var go = new GameObject(name, true);
			go.isPlaceholder = true;
			Component c = managerType != null ? go.AddComponent(managerType) : null;
			GoLive(go, null);
			return c;
		}

		/// <summary>A key pressed in the next frame.</summary>
		public static void Key(KeyCode key) { keysNext.Add(key); }

		/// <summary>Sends OnClick to the newest active object with that name (or "parent/child" path end); false if none.</summary>
		public static bool Click(string name)
		{
			GameObject found = null;
			foreach (GameObject go in AllLiveObjects())
				if (go.activeInHierarchy && Matches(go, name)) found = go;
			if (found == null) return false;
			found.SendMessage("OnClick");
			return true;
		}
		static bool Matches(GameObject go, string path)
		{
			string[] parts = path.Split('/');
			Transform t = go.transform;
			for (int i = parts.Length - 1; i >= 0; i--, t = t.parentT)
				if (t == null || t.gameObject.name != parts[i]) return false;
			return true;
		}

		/// <summary>The active root objects of the scene.</summary>
		public static GameObject[] ActiveRoots()
		{
			return roots.FindAll(g => g.activeSelf && !g.destroyed).ToArray();
		}

		// ---------------- engine side ----------------

		internal static IEnumerable<GameObject> AllLiveObjects()
		{
			var list = new List<GameObject>();
			foreach (GameObject r in roots.ToArray()) Collect(r, list);
			return list;
		}
		static void Collect(GameObject go, List<GameObject> list)
		{
			if (go.destroyed) return;
			list.Add(go);
			foreach (Transform c in go.transform.children.ToArray()) Collect(c.gameObject, list);
		}

		static List<MonoBehaviour> LiveBehaviours()
		{
			var list = new List<MonoBehaviour>();
			foreach (GameObject go in AllLiveObjects())
				if (go.activeInHierarchy)
					foreach (Component c in go.components)
						if (c is MonoBehaviour && !c.destroyed) list.Add((MonoBehaviour)c);
			return list;
		}

		/// <summary>Puts a tree built as an asset into the scene (under parent, or as a root) and wakes it.</summary>
		internal static void GoLive(GameObject go, Transform parent)
		{
			SetAsset(go, false);
			if (parent != null) { go.transform.parentT = parent; parent.children.Add(go.transform); }
			else roots.Add(go);
			if (go.Live) Activate(go);
		}
		static void SetAsset(GameObject go, bool asset)
		{
			go.isAsset = asset;
			foreach (Transform c in go.transform.children) SetAsset(c.gameObject, asset);
		}

		internal static void HierarchyChanged(GameObject go, bool before)
		{
			bool after = go.Live;
			if (before == after) return;
			if (after) Activate(go); else Deactivate(go);
		}

		internal static void Awaken(Component c)
		{
			MonoBehaviour mb = c as MonoBehaviour;
			if (mb == null || mb.awoken) return;
			mb.awoken = true;
			Messages.Call(mb, "Awake");
			if (mb.enabledFlag && !mb.destroyed && mb.gameObject.Live && !mb.onEnabled) { mb.onEnabled = true; Messages.Call(mb, "OnEnable"); }
		}

		static void Activate(GameObject go)
		{
			if (!go.activeSelfFlag || go.destroyed) return;
			foreach (Component c in go.components.ToArray())
			{
				if (c.destroyed || !go.Live) continue;
				MonoBehaviour mb = c as MonoBehaviour;
				if (mb == null) continue;
				if (!mb.awoken) Awaken(mb);
				else if (mb.enabledFlag && !mb.onEnabled) { mb.onEnabled = true; Messages.Call(mb, "OnEnable"); }
			}
			foreach (Transform t in go.transform.children.ToArray()) Activate(t.gameObject);
		}

		/// <summary>OnDisable for a tree leaving the live scene (the root's own flag may already be off).</summary>
		static void Deactivate(GameObject go)
		{
			foreach (Component c in go.components.ToArray())
			{
				MonoBehaviour mb = c as MonoBehaviour;
				if (mb == null) continue;
				if (mb.onEnabled) { mb.onEnabled = false; Messages.Call(mb, "OnDisable"); }
				StopCoroutinesOf(mb);
			}
			foreach (Transform t in go.transform.children.ToArray())
				if (t.gameObject.activeSelfFlag) Deactivate(t.gameObject);
		}

		internal static void SetEnabledState(MonoBehaviour mb, bool on)
		{
			if (on && !mb.onEnabled) { mb.onEnabled = true; Messages.Call(mb, "OnEnable"); }
			else if (!on && mb.onEnabled) { mb.onEnabled = false; Messages.Call(mb, "OnDisable"); }
		}

		internal static void StopCoroutinesOf(MonoBehaviour mb)
		{
			foreach (Coroutine c in coroutines.ToArray()) if (c.owner == (object)mb) c.Stop();
		}

		internal static void QueueDestroy(Object obj, float due) { destroyQueue.Add(new KeyValuePair<Object, float>(obj, due)); }

		internal static void DestroyNow(Object obj)
		{
			if (obj.destroyed) return;
			GameObject go = obj as GameObject;
			if (go != null)
			{
				if (go.Live) Deactivate(go);
				DestroyTree(go);
				Transform p = go.transform.parentT;
				if (p != null) { p.children.Remove(go.transform); go.transform.parentT = null; }
				roots.Remove(go);
				return;
			}
			Component c = obj as Component;
			if (c is Transform) return;
			if (c != null)
			{
				MonoBehaviour mb = c as MonoBehaviour;
				if (mb != null)
				{
					if (mb.onEnabled) { mb.onEnabled = false; Messages.Call(mb, "OnDisable"); }
					StopCoroutinesOf(mb);
					if (mb.awoken) Messages.Call(mb, "OnDestroy");
				}
				c.destroyed = true;
				if (c.gameObject != null) c.gameObject.components.Remove(c);
				return;
			}
			obj.destroyed = true;
		}

		static void DestroyTree(GameObject go)
		{
			foreach (Component c in go.components.ToArray())
			{
				MonoBehaviour mb = c as MonoBehaviour;
				if (mb != null)
				{
					StopCoroutinesOf(mb);
					if (mb.awoken && !mb.destroyed) Messages.Call(mb, "OnDestroy");
				}
				c.destroyed = true;
			}
			foreach (Transform t in go.transform.children.ToArray()) DestroyTree(t.gameObject);
			go.destroyed = true;
		}

		internal static void RequestLevel(string name) { pendingLevel = name; }

		static void LoadLevelNow(string name)
		{
			foreach (GameObject go in roots.ToArray())
				if (!go.dontDestroyOnLoad) DestroyNow(go);
			Application.loadedLevelNameValue = name;
			bool built = SceneBuilder != null && SceneBuilder(name);
			if (!built) Debug.Log("LoadLevel: no scene named '" + name + "'; the scene is empty");
		}

		internal static string PersistentPath()
		{
			string p = Path.GetFullPath(dataPath);
			Directory.CreateDirectory(p);
			return p;
		}
	}
}
