// Stand-in for UnityEngine (Unity engine API): PlayerPrefs kept in PlayerPrefs.json under persistentDataPath.
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
	public static class PlayerPrefs
	{
		class Store
		{
			public Dictionary<string, int> ints { get; set; } = new Dictionary<string, int>();
			public Dictionary<string, string> strings { get; set; } = new Dictionary<string, string>();
		}
		static Store store;

		static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"); } }
		internal static void ClearCache() { store = null; }

		static Store Data
		{
			get
			{
				if (store != null) return store;
				string path = FilePath;
				if (File.Exists(path))
				{
					try { store = JsonSerializer.Deserialize<Store>(File.ReadAllText(path)); }
					catch (JsonException) { store = null; }
				}
				return store ?? (store = new Store());
			}
		}

		public static int GetInt(string key) { return GetInt(key, 0); }
		public static int GetInt(string key, int defaultValue) { int v; return Data.ints.TryGetValue(key, out v) ? v : defaultValue; }
		public static string GetString(string key) { return GetString(key, ""); }
		public static string GetString(string key, string defaultValue) { string v; return Data.strings.TryGetValue(key, out v) ? v : defaultValue; }
		public static void SetString(string key, string value) { Remove(key); Data.strings[key] = value; }
		public static bool HasKey(string key) { return Data.ints.ContainsKey(key) || Data.strings.ContainsKey(key); }
		public static void DeleteKey(string key) { Remove(key); }
		static void Remove(string key) { Data.ints.Remove(key); Data.strings.Remove(key); }

		/// <summary>
		/// This stub writes values to the JSON file only through this call, while Unity also writes
		/// them to disk when the application quits.
		/// </summary>
		public static void Save() { File.WriteAllText(FilePath, JsonSerializer.Serialize(Data)); }
	}
}
