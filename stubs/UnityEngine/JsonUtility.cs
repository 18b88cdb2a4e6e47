// Stand-in for UnityEngine (Unity engine API): JsonUtility.FromJsonOverwrite on System.Text.Json, and JSON prefabs/ScriptableObjects for Resources.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace UnityEngine
{
	public static class JsonUtility
	{
		/// <summary>Sets the serialized fields (public or [SerializeField]) named in the JSON; others keep their values.</summary>
		public static void FromJsonOverwrite(string json, object objectToOverwrite)
		{
			JsonObject obj = JsonNode.Parse(json) as JsonObject;
			if (obj == null) throw new ArgumentException("JSON must be an object");
			Json.Fill(objectToOverwrite, obj, 0);
		}
	}

	internal static class Json
	{
		internal static void Fill(object target, JsonObject obj, int depth) { FillBoxed(target, obj, depth); }

		internal static object FillBoxed(object target, JsonObject obj, int depth)
		{
			foreach (FieldInfo f in Serial.Fields(target.GetType()))
			{
				JsonNode node;
				if (!obj.TryGetPropertyValue(f.Name, out node)) continue;
				f.SetValue(target, Convert(node, f.FieldType, f.GetValue(target), depth));
			}
			return target;
		}

		static object Convert(JsonNode node, Type t, object existing, int depth)
		{
			if (node == null) return t.IsValueType ? Activator.CreateInstance(t) : null;
			if (t == typeof(string)) return node is JsonValue ? node.ToString() : node.ToJsonString();
			if (t.IsEnum)
			{
				JsonValue v = (JsonValue)node;
				string s;
				if (v.TryGetValue(out s)) return Enum.Parse(t, s, true);
				return Enum.ToObject(t, v.GetValue<long>());
			}
			if (t == typeof(bool))
			{
				bool b;
				if (((JsonValue)node).TryGetValue(out b)) return b;
				return System.Convert.ToDouble(Number(node), CultureInfo.InvariantCulture) != 0;
			}
			if (t.IsPrimitive) return System.Convert.ChangeType(Number(node), t, CultureInfo.InvariantCulture);
			// Fields of asset types are read here from a path string through Resources.Load, and a
			// component field takes that component from the GameObject loaded at the path. Unity's
			// JsonUtility does not load assets from path strings.
			if (typeof(Object).IsAssignableFrom(t))
			{
				string path = node is JsonValue ? node.ToString() : null;
				if (string.IsNullOrEmpty(path)) return null;
				if (typeof(Component).IsAssignableFrom(t))
				{
					GameObject go = Resources.Load(path, typeof(GameObject)) as GameObject;
					return go != null ? go.GetComponent(t) : null;
				}
				return Resources.Load(path, t);
			}
			Type el = Serial.ElementType(t);
			if (el != null)
			{
				JsonArray arr = node as JsonArray;
				if (arr == null) return existing;
				if (t.IsArray)
				{
					Array a = Array.CreateInstance(el, arr.Count);
					for (int i = 0; i < arr.Count; i++) a.SetValue(Convert(arr[i], el, null, depth + 1), i);
					return a;
				}
				IList list = (IList)Activator.CreateInstance(t);
				foreach (JsonNode item in arr) list.Add(Convert(item, el, null, depth + 1));
				return list;
			}
			JsonObject o = node as JsonObject;
			if (o == null || depth > 10) return existing;
			object target = existing ?? Serial.NewInstance(t);
			if (target == null) return null;
			if (existing == null) Serial.InitDefaults(target, depth + 1);
			return FillBoxed(target, o, depth + 1);
		}

		static object Number(JsonNode node)
		{
			JsonValue v = (JsonValue)node;
			string s;
			if (v.TryGetValue(out s)) return double.Parse(s, CultureInfo.InvariantCulture);
			return v.GetValue<double>();
		}

		static readonly Dictionary<string, Type> types = new Dictionary<string, Type>();
		/// <summary>A type by full name or by plain name, from the loaded assemblies.</summary>
		internal static Type FindType(string name)
		{
			Type found;
			if (types.TryGetValue(name, out found)) return found;
			foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
			{
				Type[] all;
				try { all = a.GetTypes(); } catch (ReflectionTypeLoadException e) { all = e.Types; }
				foreach (Type t in all)
				{
					if (t == null) continue;
					if (t.FullName == name) { found = t; break; }
					if (t.Name == name && found == null) found = t;
				}
				if (found != null && found.FullName == name) break;
			}
			types[name] = found;
			return found;
		}

		internal static ScriptableObject MakeScriptableObject(Type t, JsonObject json)
		{
			ScriptableObject so = ScriptableObject.CreateInstance(t);
			Fill(so, json, 0);
			return so;
		}

		/// <summary>A prefab asset from {"name","active","components":[{"$type":..., fields}],"children":[...]}.</summary>
		internal static GameObject MakePrefab(string name, JsonObject json, Transform parent)
		{
			var go = new GameObject(json["name"] != null ? (string)json["name"] : name, true);
			if (json["active"] != null) go.activeSelfFlag = (bool)json["active"];
			if (parent != null) { go.transform.parentT = parent; parent.children.Add(go.transform); }
			var pending = new List<KeyValuePair<Component, JsonObject>>();
			JsonArray comps = json["components"] as JsonArray;
			if (comps != null)
				foreach (JsonNode n in comps)
				{
					JsonObject c = n as JsonObject;
					Type t = c != null && c["$type"] != null ? FindType((string)c["$type"]) : null;
					if (t == null) { Debug.LogWarning("Prefab " + name + ": unknown component " + (c != null ? (string)c["$type"] : "")); continue; }
					pending.Add(new KeyValuePair<Component, JsonObject>(go.GetComponent(t) ?? go.AddComponent(t), c));
				}
			JsonArray children = json["children"] as JsonArray;
			if (children != null)
				foreach (JsonNode n in children)
					if (n is JsonObject) MakePrefab("GameObject", (JsonObject)n, go.transform);
			foreach (var p in pending) { Fill(p.Key, p.Value, 0); Placeholders.FillNullFields(p.Key); }
			return go;
		}
	}
}
