// Stand-in for UnityEngine (Unity engine API): Resources.Load from the "Resources" folder beside the program, TextAsset.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Text.Json.Nodes;

namespace UnityEngine
{
	public class TextAsset : Object
	{
		readonly byte[] data;
		internal TextAsset(string name, byte[] data) { this.name = name; this.data = data; }
		public byte[] bytes { get { return data; } }
		public string text
		{
			get
			{
				int skip = data.Length >= 3 && data[0] == 0xEF && data[1] == 0xBB && data[2] == 0xBF ? 3 : 0;
				return Encoding.UTF8.GetString(data, skip, data.Length - skip);
			}
		}
		public override string ToString() { return text; }
	}

	/// <summary>
	/// Resources/&lt;path&gt;.&lt;ext&gt; under the program folder: .txt/.json/.csv/.bytes → TextAsset, .png/.jpg → Texture2D,
	/// .wav/.ogg/.mp3 → AudioClip; .json with "$type" → that ScriptableObject, with "components"/"children" → a prefab;
	/// a prefab with no file → a placeholder GameObject named after it.
	/// </summary>
	public static class Resources
	{
		static readonly Dictionary<string, Object> cache = new Dictionary<string, Object>();
		static readonly string[] TextExt = { ".txt", ".json", ".csv", ".bytes" };
		static readonly string[] ImageExt = { ".png", ".jpg", ".jpeg" };
		static readonly string[] AudioExt = { ".wav", ".ogg", ".mp3" };

		internal static string Root { get { return Path.Combine(AppContext.BaseDirectory, "Resources"); } }
		internal static void ClearCache() { cache.Clear(); }

		public static Object Load(string path) { return Load(path, typeof(Object)); }
		public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }
		public static Object Load(string path, Type systemTypeInstance)
		{
			Type type = systemTypeInstance ?? typeof(Object);
			string key = path + "|" + type.FullName;
			Object cached;
			if (cache.TryGetValue(key, out cached) && cached != null) return cached;
			Object o = LoadFile(path, type);
			// In this stub, a missing path asked for as a GameObject or as any Object gives a new
			// placeholder GameObject, while Unity returns null.
			if (o == null && type.IsAssignableFrom(typeof(GameObject)))
			{
				var go = new GameObject(Path.GetFileName(path), true);
				go.isPlaceholder = true;
				o = go;
			}
			if (o != null && !type.IsInstanceOfType(o)) o = null;
			if (o != null) cache[key] = o;
			return o;
		}

		/// <summary>
		/// This does nothing in this stub, and loaded assets stay in the cache, while Unity frees
		/// assets that nothing references and returns an AsyncOperation.
		/// </summary>
		public static void UnloadUnusedAssets() { }

		static string FindFile(string path, string[] exts)
		{
			string full = Path.Combine(Root, path.Replace('\\', '/'));
			string dir = Path.GetDirectoryName(full), name = Path.GetFileName(full);
			if (!Directory.Exists(dir)) return null;
			foreach (string ext in exts)
			{
				if (File.Exists(full + ext)) return full + ext;
				foreach (string f in Directory.GetFiles(dir))
					if (string.Equals(Path.GetFileName(f), name + ext, StringComparison.OrdinalIgnoreCase)) return f;
			}
			return null;
		}

		static Object LoadFile(string path, Type type)
		{
			string name = Path.GetFileName(path);
			string file;
			bool any = type == typeof(Object);
			if (any || typeof(Texture).IsAssignableFrom(type))
			{
				file = FindFile(path, ImageExt);
				if (file != null)
				{
					var tex = new Texture2D(0, 0);
					tex.LoadImage(File.ReadAllBytes(file));
					tex.name = name;
					return tex;
				}
			}
			if (any || type == typeof(AudioClip))
			{
				file = FindFile(path, AudioExt);
				if (file != null) return AudioClip.FromFile(name, file);
			}
			file = FindFile(path, TextExt);
			if (file == null) return null;
			byte[] data = File.ReadAllBytes(file);
			if (type == typeof(TextAsset) || !file.EndsWith(".json", StringComparison.OrdinalIgnoreCase)) return new TextAsset(name, data);
			JsonObject json = null;
			try { json = JsonNode.Parse(new TextAsset(name, data).text) as JsonObject; } catch (Exception) { }
			if (json != null && typeof(ScriptableObject).IsAssignableFrom(type) && type != typeof(ScriptableObject))
				return Json.MakeScriptableObject(type, json);
			if (json != null && json["$type"] != null && (any || typeof(ScriptableObject).IsAssignableFrom(type)))
			{
				Type t = Json.FindType((string)json["$type"]);
				if (t != null && typeof(ScriptableObject).IsAssignableFrom(t)) return Json.MakeScriptableObject(t, json);
			}
			if (json != null && (type == typeof(GameObject) || (any && (json["components"] != null || json["children"] != null))))
				return Json.MakePrefab(name, json, null);
			return any ? new TextAsset(name, data) : null;
		}
	}
}
