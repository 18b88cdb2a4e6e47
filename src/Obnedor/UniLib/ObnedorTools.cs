/*
 * Static helpers used across the app. Extension methods turn loosely typed values, such as those
 * MiniJSON produces, into int, bool, float, dictionary or list, falling back to a default or null
 * when the value cannot be read. Further helpers parse JSON, merge dictionaries, read typed
 * dictionary entries and grow arrays. The prefab helpers instantiate under a parent, keep the
 * prefab's local transform and copy the parent's layer down the new hierarchy.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using MiniJSON;

namespace Obnedor.UniLib
{
	/// <summary>
	/// 汎用ツール（型変換・辞書操作・プレハブ生成）
	/// </summary>
	public static class ObnedorTools
	{
		/// <summary>UnixTimeの基準日時</summary>
		private static readonly DateTime UNIX_EPOCH = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

		//=========================================================================================
		// 型変換
		//=========================================================================================

		/// <summary>
		/// intに変換する。変換できない場合はdefaultValueを返す
		/// </summary>
		public static int ToInt(this object value, int defaultValue = 0)
		{
			if(value == null)
			{
				return defaultValue;
			}
			if(value is int)
			{
				return (int)value;
			}
			// Non-string convertibles, such as long or double from JSON, go through double and are
			// truncated toward zero: 3.9 becomes 3 and -2.7 becomes -2.
			if(value is IConvertible && !(value is string))
			{
				return (int)Convert.ToDouble(value, CultureInfo.InvariantCulture);
			}
			int result;
			// Strings are parsed with the invariant culture so the result does not depend on
			// device locale; "42" returns here.
			if(int.TryParse(value.ToString(), NumberStyles.Integer, CultureInfo.InvariantCulture, out result))
			{
				return result;
			}
			double d;
			// Text like "12.75" fails integer parsing and lands here, returning 12 after
			// truncation; "1e3" gives 1000.
			if(double.TryParse(value.ToString(), NumberStyles.Float, CultureInfo.InvariantCulture, out d))
			{
				return (int)d;
			}
			return defaultValue;
		}

		/// <summary>
		/// 数値として読めるか確認しながらintに変換する。読めなければdefaultValueを返す
		/// </summary>
		public static int CheckToInt(object value, int defaultValue)
		{
			// Gives the same result as calling ToInt with the same arguments.
			return ToInt(value, defaultValue);
		}

		/// <summary>
		/// boolに変換する（true/false文字列、0以外の数値をtrue）
		/// </summary>
		public static bool ToBool(this object value)
		{
			if(value == null)
			{
				return false;
			}
			if(value is bool)
			{
				return (bool)value;
			}
			bool result;
			// bool.TryParse accepts "true" or "false" in any letter case; other text falls through
			// to ToInt, so "1" is true and "abc" is false.
			if(bool.TryParse(value.ToString(), out result))
			{
				return result;
			}
			return ToInt(value, 0) != 0;
		}

		/// <summary>
		/// floatに変換する。変換できない場合は0
		/// </summary>
		public static float ToFloat(this object value)
		{
			if(value == null)
			{
				return 0f;
			}
			if(value is IConvertible && !(value is string))
			{
				return Convert.ToSingle(value, CultureInfo.InvariantCulture);
			}
			float result;
			// With the invariant culture, "1.5" parses as 1.5 even on a device whose locale uses a
			// comma as the decimal separator.
			if(float.TryParse(value.ToString(), NumberStyles.Float, CultureInfo.InvariantCulture, out result))
			{
				return result;
			}
			return 0f;
		}

		/// <summary>
		/// Dictionary&lt;string, object&gt;に変換する（JSON文字列は解析する）。変換できない場合はnull
		/// </summary>
		public static Dictionary<string, object> ToSimpleDictionary(this object value)
		{
			if(value is Dictionary<string, object>)
			{
				return (Dictionary<string, object>)value;
			}
			// Other dictionary types are copied into a new Dictionary with their keys turned into
			// strings, so the result is not the original instance; keys whose strings collide keep
			// the value enumerated last.
			if(value is IDictionary)
			{
				var dic = new Dictionary<string, object>();
				foreach(DictionaryEntry entry in (IDictionary)value)
				{
					dic[entry.Key.ToString()] = entry.Value;
				}
				return dic;
			}
			if(value is string)
			{
				// JSON that parses to something other than an object, such as an array, yields
				// null through the as cast.
				return DeserializeJson((string)value) as Dictionary<string, object>;
			}
			return null;
		}

		/// <summary>
		/// List&lt;object&gt;に変換する（JSON文字列は解析する）。変換できない場合はnull
		/// </summary>
		public static List<object> ToList(this object value)
		{
			if(value is List<object>)
			{
				return (List<object>)value;
			}
			// Strings are checked before IEnumerable because a string is itself enumerable and
			// would otherwise become a list of characters.
			if(value is string)
			{
				return DeserializeJson((string)value) as List<object>;
			}
			if(value is IEnumerable)
			{
				var list = new List<object>();
				foreach(object item in (IEnumerable)value)
				{
					list.Add(item);
				}
				return list;
			}
			return null;
		}

		/// <summary>
		/// UnixTime（秒）に変換する
		/// </summary>
		public static long ToUnixTime(this DateTime time)
		{
			// ToUniversalTime treats a DateTime of Unspecified kind as local time, and the cast
			// drops fractional seconds.
			return (long)(time.ToUniversalTime() - UNIX_EPOCH).TotalSeconds;
		}

		/// <summary>
		/// intをboolに変換する（0以外をtrue）
		/// </summary>
		public static bool IntToBool(int value)
		{
			return value != 0;
		}

		/// <summary>
		/// boolをintに変換する（true=1, false=0）
		/// </summary>
		public static int BoolToInt(bool value)
		{
			return value ? 1 : 0;
		}

		//=========================================================================================
		// JSON・辞書・配列
		//=========================================================================================

		/// <summary>
		/// JSON文字列を解析する。空やnullの場合はnull
		/// </summary>
		public static object DeserializeJson(string json)
		{
			// Null or empty input returns null without calling the parser.
			if(string.IsNullOrEmpty(json))
			{
				return null;
			}
			return Json.Deserialize(json);
		}

		/// <summary>
		/// dstにsrcの値を上書きで追加して返す。srcがnullならdstをそのまま返す
		/// </summary>
		public static Dictionary<string, object> MergeDictionary(Dictionary<string, object> dst, Dictionary<string, object> src)
		{
			// A null dst is replaced by a new dictionary, so callers must use the return value;
			// otherwise dst is modified in place, src entries overwrite matching keys, and dst is
			// returned.
			if(dst == null)
			{
				dst = new Dictionary<string, object>();
			}
			if(src == null)
			{
				return dst;
			}
			foreach(KeyValuePair<string, object> pair in src)
			{
				dst[pair.Key] = pair.Value;
			}
			return dst;
		}

		/// <summary>
		/// 辞書から値を取り出す。キーがない、または型が合わない場合はdefaultValue
		/// </summary>
		/// <param name="convert">trueなら型が違う値を変換して返す（JSONのlong→intなど）</param>
		public static T GetDictionaryValue<T>(Dictionary<string, object> dictionary, string key, T defaultValue, bool convert)
		{
			object value;
			// A key that is present but holds null is treated as missing and yields defaultValue.
			if(dictionary == null || !dictionary.TryGetValue(key, out value) || value == null)
			{
				return defaultValue;
			}
			if(value is T)
			{
				return (T)value;
			}
			// Both the stored value and T must be IConvertible; a long 5 read as int becomes 5,
			// while a long too large for int raises OverflowException and falls back to
			// defaultValue.
			if(convert && value is IConvertible && typeof(IConvertible).IsAssignableFrom(typeof(T)))
			{
				try
				{
					return (T)Convert.ChangeType(value, typeof(T), CultureInfo.InvariantCulture);
				}
				catch(FormatException)
				{
				}
				catch(OverflowException)
				{
				}
			}
			return defaultValue;
		}

		/// <summary>
		/// 配列の末尾にvalueをcount個追加した配列を返す
		/// </summary>
		public static T[] AppendArray<T>(T[] array, int count, T value)
		{
			// A null array counts as empty; for example {1,2} with count 3 and value 0 gives
			// {1,2,0,0,0}.
			int length = array == null ? 0 : array.Length;
			T[] result = new T[length + count];
			if(length > 0)
			{
				Array.Copy(array, result, length);
			}
			for(int i = length; i < result.Length; i++)
			{
				result[i] = value;
			}
			return result;
		}

		//=========================================================================================
		// GameObject・プレハブ
		//=========================================================================================

		/// <summary>
		/// 子も含めてレイヤーを変更する
		/// </summary>
		public static void ChangeLayer(GameObject obj, int layer)
		{
			// Recurses depth-first, so every descendant gets the layer.
			obj.layer = layer;
			Transform t = obj.transform;
			for(int i = 0; i < t.childCount; i++)
			{
				ChangeLayer(t.GetChild(i).gameObject, layer);
			}
		}

		/// <summary>
		/// 外部ストレージのディレクトリ（Android）。取得できない場合は空文字
		/// </summary>
		public static string GetExternalStorageDirectory()
		{
			// Other platforms return an empty string without touching the Java bridge.
			if(Application.platform != RuntimePlatform.Android)
			{
				return string.Empty;
			}
			// The using blocks dispose both Java handles after the path string has been read.
			using(AndroidJavaClass environment = new AndroidJavaClass("android.os.Environment"))
			using(AndroidJavaObject directory = environment.CallStatic<AndroidJavaObject>("getExternalStorageDirectory"))
			{
				return directory.Call<string>("getAbsolutePath");
			}
		}

		/// <summary>
		/// Resourcesからプレハブを読み込む
		/// </summary>
		public static GameObject LoadResourcePrefab(string path)
		{
			return Resources.Load<GameObject>(path);
		}

		/// <summary>
		/// Resourcesのプレハブから生成してコンポーネントを返す
		/// </summary>
		public static T CreateFromResourcePrefab<T>(string path) where T : Component
		{
			// The clone is not parented; GetComponent returns null if the prefab root lacks T, but
			// the instance stays in the scene either way.
			GameObject obj = UnityEngine.Object.Instantiate(LoadResourcePrefab(path));
			return obj.GetComponent<T>();
		}

		/// <summary>
		/// Resourcesのプレハブから親の子として生成する
		/// </summary>
		public static GameObject CreateFromResourcePrefabInParent(string path, GameObject parent)
		{
			return AddChild(parent, LoadResourcePrefab(path));
		}

		/// <summary>
		/// Resourcesのプレハブから親の子として生成してコンポーネントを返す
		/// </summary>
		public static T CreateFromResourcePrefabInParent<T>(string path, GameObject parent) where T : Component
		{
			return CreateFromResourcePrefabInParent(path, parent).GetComponent<T>();
		}

		/// <summary>
		/// プレハブから親の子として生成してコンポーネントを返す
		/// </summary>
		public static T CreateFromPrefabInParent<T>(GameObject parent, GameObject prefab) where T : Component
		{
			return AddChild(parent, prefab).GetComponent<T>();
		}

		/// <summary>
		/// プレハブから親の子として生成する。位置・回転・拡縮はプレハブのローカル値のまま
		/// </summary>
		/// <param name="changeLayer">trueなら親のレイヤーに合わせる</param>
		public static GameObject AddChild(GameObject parent, GameObject prefab, bool changeLayer = true)
		{
			// The clone is created first so AddChildByInstance reads the prefab's local values
			// from it.
			GameObject obj = UnityEngine.Object.Instantiate(prefab);
			AddChildByInstance(parent, obj);
			if(changeLayer)
			{
				ChangeLayer(obj, parent.layer);
			}
			return obj;
		}

		/// <summary>
		/// 生成済みのオブジェクトを親の子にする。ローカルの位置・回転・拡縮は保つ
		/// </summary>
		public static void AddChildByInstance(GameObject parent, GameObject child)
		{
			Transform t = child.transform;
			Vector3 position = t.localPosition;
			Quaternion rotation = t.localRotation;
			Vector3 scale = t.localScale;
			// Assigning parent keeps the world transform, which rewrites the local values; they
			// are captured beforehand and restored so the child sits at the prefab's local offset
			// under the new parent.
			t.parent = parent.transform;
			t.localPosition = position;
			t.localRotation = rotation;
			t.localScale = scale;
		}
	}
}
