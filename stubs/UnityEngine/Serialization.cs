// Stand-in for UnityEngine (Unity engine API): serialized fields, Instantiate's copy, placeholders for missing scene content.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	/// <summary>Which fields Unity serializes, and the defaults its serializer gives them.</summary>
	internal static class Serial
	{
		const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
		static readonly Dictionary<Type, FieldInfo[]> cache = new Dictionary<Type, FieldInfo[]>();

		static bool IsEngineBase(Type t)
		{
			return t == typeof(object) || t == typeof(Object) || t == typeof(Component) || t == typeof(Behaviour)
				|| t == typeof(MonoBehaviour) || t == typeof(ScriptableObject);
		}

		internal static FieldInfo[] Fields(Type type)
		{
			FieldInfo[] res;
			if (cache.TryGetValue(type, out res)) return res;
			var list = new List<FieldInfo>();
			var chain = new List<Type>();
			for (Type t = type; t != null && !IsEngineBase(t); t = t.BaseType) chain.Insert(0, t);
			foreach (Type t in chain)
				foreach (FieldInfo f in t.GetFields(Flags))
				{
					if (f.IsStatic || f.IsInitOnly || f.IsLiteral || f.IsDefined(typeof(NonSerializedAttribute), false)) continue;
					if (!f.IsPublic && !f.IsDefined(typeof(SerializeField), false)) continue;
					if (!IsSerializable(f.FieldType, 0)) continue;
					list.Add(f);
				}
			res = list.ToArray();
			cache[type] = res;
			return res;
		}

		internal static bool IsSerializable(Type t, int depth)
		{
			if (t.IsPrimitive || t == typeof(string) || t.IsEnum) return true;
			if (typeof(Object).IsAssignableFrom(t)) return true;
			if (depth == 0)
			{
				Type el = ElementType(t);
				if (el != null) return IsSerializable(el, 1);
			}
			return IsSerializableClass(t) || (t.IsValueType && t.IsDefined(typeof(SerializableAttribute), false) && !t.IsGenericType && t.Namespace != "System");
		}

		internal static bool IsSerializableClass(Type t)
		{
			if (!t.IsClass || t.IsAbstract || typeof(Delegate).IsAssignableFrom(t) || typeof(Object).IsAssignableFrom(t)) return false;
			if (t.Namespace != null && t.Namespace.StartsWith("System")) return false;
			return t.IsDefined(typeof(SerializableAttribute), false);
		}

		/// <summary>Element type of an array or List&lt;T&gt;, else null.</summary>
		internal static Type ElementType(Type t)
		{
			if (t.IsArray && t.GetArrayRank() == 1) return t.GetElementType();
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return t.GetGenericArguments()[0];
			return null;
		}

		internal static object NewInstance(Type t)
		{
			try { return Activator.CreateInstance(t, true); }
			// like Unity's serializer, a class with no parameterless constructor is made without one
			catch (MissingMethodException) { return t.IsClass && !t.IsAbstract ? System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(t) : null; }
		}

		/// <summary>Gives null strings, arrays, lists and serializable classes the empty values Unity's serializer gives.</summary>
		internal static void InitDefaults(object o, int depth)
		{
			// Nested serializable classes get defaults only down to depth 7 here, while Unity's
			// serializer stops at depth 10.
			if (o == null || depth > 7) return;
			foreach (FieldInfo f in Fields(o.GetType()))
			{
				if (f.GetValue(o) != null) continue;
				Type t = f.FieldType;
				if (t == typeof(string)) f.SetValue(o, "");
				else if (t.IsArray) f.SetValue(o, Array.CreateInstance(t.GetElementType(), 0));
				else if (ElementType(t) != null) f.SetValue(o, NewInstance(t));
				else if (IsSerializableClass(t) && depth < 7)
				{
					object v = NewInstance(t);
					InitDefaults(v, depth + 1);
					f.SetValue(o, v);
				}
			}
		}
	}

	/// <summary>Object.Instantiate's copy of a GameObject tree.</summary>
	internal static class Cloner
	{
		internal static GameObject CloneGameObject(GameObject src, Dictionary<Object, Object> map)
		{
			if (map == null) map = new Dictionary<Object, Object>();
			GameObject copy = CopyTree(src, map);
			copy.name = src.name + "(Clone)";
			foreach (var pair in new List<KeyValuePair<Object, Object>>(map))
				if (pair.Key is MonoBehaviour || (pair.Key is Component && !(pair.Key is Transform)))
					CopyFields(pair.Key, pair.Value, map, 0);
			Host.GoLive(copy, null);
			return copy;
		}

		static GameObject CopyTree(GameObject src, Dictionary<Object, Object> map)
		{
			var dst = new GameObject(src.name, true);
			dst.activeSelfFlag = src.activeSelfFlag;
			dst.tag = src.tag;
			dst.layer = src.layer;
			dst.isPlaceholder = src.isPlaceholder;
			dst.placeholderDepth = src.placeholderDepth;
			map[src] = dst;
			map[src.transform] = dst.transform;
			dst.transform.localPosition = src.transform.localPosition;
			dst.transform.localRotation = src.transform.localRotation;
			dst.transform.localScale = src.transform.localScale;
			foreach (Component c in src.components)
			{
				if (c is Transform || c.destroyed) continue;
				var nc = (Component)Activator.CreateInstance(c.GetType(), true);
				nc.go = dst;
				if (c is Behaviour) ((Behaviour)nc).enabledFlag = ((Behaviour)c).enabledFlag;
				dst.components.Add(nc);
				map[c] = nc;
			}
			foreach (Transform child in src.transform.children)
			{
				if (child.destroyed) continue;
				GameObject cc = CopyTree(child.gameObject, map);
				cc.transform.parentT = dst.transform;
				dst.transform.children.Add(cc.transform);
			}
			return dst;
		}

		internal static void CopyFields(object src, object dst, Dictionary<Object, Object> map, int depth)
		{
			if (depth == 0 && src.GetType().Namespace == "UnityEngine")
			{
				// engine components (AudioSource, Camera, ...) keep their state in properties: copy it all
				for (Type t = src.GetType(); t != typeof(Component) && t != typeof(Behaviour); t = t.BaseType)
					foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
						f.SetValue(dst, CopyValue(f.GetValue(src), f.FieldType, map, depth));
				return;
			}
			foreach (FieldInfo f in Serial.Fields(src.GetType()))
				f.SetValue(dst, CopyValue(f.GetValue(src), f.FieldType, map, depth));
		}

		static object CopyValue(object v, Type t, Dictionary<Object, Object> map, int depth)
		{
			if (v == null) return null;
			Object uo = v as Object;
			if (uo != null)
			{
				Object mapped;
				return map.TryGetValue(uo, out mapped) ? mapped : v;
			}
			if (v is string || t.IsValueType) return v;
			Type el = Serial.ElementType(v.GetType());
			if (el != null)
			{
				IList srcList = (IList)v;
				if (v is Array)
				{
					Array arr = Array.CreateInstance(el, srcList.Count);
					for (int i = 0; i < srcList.Count; i++) arr.SetValue(CopyValue(srcList[i], el, map, depth), i);
					return arr;
				}
				IList list = (IList)Serial.NewInstance(v.GetType());
				foreach (object item in srcList) list.Add(CopyValue(item, el, map, depth));
				return list;
			}
			if (Serial.IsSerializableClass(v.GetType()) && depth < 7)
			{
				object copy = Serial.NewInstance(v.GetType());
				if (copy == null) return v;
				CopyFields(v, copy, map, depth + 1);
				return copy;
			}
			return v;
		}
	}

	/// <summary>Placeholder objects standing for scene and prefab content that is not here.</summary>
	internal static class Placeholders
	{
		const int MaxFillDepth = 2;

		internal static bool CanAdd(Type t)
		{
			return typeof(Component).IsAssignableFrom(t) && !t.IsAbstract && !t.IsInterface && !t.ContainsGenericParameters
				&& t != typeof(Component) && t != typeof(Behaviour) && t != typeof(MonoBehaviour);
		}

		/// <summary>A component put on a placeholder: Inspector data applied, then null object fields filled.</summary>
		internal static void Prepare(Component c)
		{
			// An optional Resources/Inspector/<type name> JSON file stands in for Inspector values
			// that Unity would read from the scene or prefab.
			TextAsset inspector = Resources.Load("Inspector/" + c.GetType().Name, typeof(TextAsset)) as TextAsset;
			if (inspector != null) JsonUtility.FromJsonOverwrite(inspector.text, c);
			FillNullFields(c);
		}

		/// <summary>Null object fields (content not here) get placeholder children.</summary>
		internal static void FillNullFields(Component c)
		{
			GameObject go = c.gameObject;
			// Unity leaves unassigned object fields null, but this stub fills them with new
			// placeholder children, stopping once a placeholder is two levels deep.
			if (go.placeholderDepth >= MaxFillDepth) return;
			foreach (FieldInfo f in Serial.Fields(c.GetType()))
			{
				Type t = f.FieldType;
				if (t != typeof(GameObject) && !(typeof(Component).IsAssignableFrom(t) && (t == typeof(Transform) || CanAdd(t)))) continue;
				if ((f.GetValue(c) as Object) != null) continue;
				Component own = !go.isPlaceholder && t != typeof(GameObject) && t != typeof(Transform) ? go.GetComponentNoPlaceholder(t) : null;
				if (own != null && own != c) { f.SetValue(c, own); continue; }   // a prefab file's own component (a placeholder's field gets its own placeholder)
				var child = new GameObject(f.Name, go.isAsset);
				child.isPlaceholder = true;
				child.placeholderDepth = go.placeholderDepth + 1;
				child.transform.SetParent(go.transform, false);
				if (t == typeof(GameObject)) f.SetValue(c, child);
				else if (t == typeof(Transform)) f.SetValue(c, child.transform);
				else f.SetValue(c, child.AddComponent(t));
			}
		}
	}
}
