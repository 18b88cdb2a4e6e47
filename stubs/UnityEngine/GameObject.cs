// Stand-in for UnityEngine (Unity engine API): GameObject with its components, active flags and Find.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal bool activeSelfFlag = true;
		internal bool isAsset;          // a prefab asset: outside the scene, no life cycle
		internal bool isPlaceholder;    // stands for missing scene/prefab content
		internal int placeholderDepth;
		internal bool dontDestroyOnLoad;
		readonly Transform trans;

		/// <summary>
		/// This stub accepts any string as a tag. Unity throws when the tag is not defined.
		/// </summary>
		public string tag = "Untagged";
		public int layer;

		public GameObject() : this("New Game Object") { }
		public GameObject(string name) : this(name, false) { }
		public GameObject(string name, params Type[] components) : this(name, false)
		{
			foreach (Type t in components) AddComponent(t);
		}
		internal GameObject(string name, bool asset)
		{
			this.name = name;
			isAsset = asset;
			trans = new Transform();
			trans.go = this;
			components.Add(trans);
			if (!asset) Host.roots.Add(this);
		}

		public GameObject gameObject { get { return this; } }
		public Transform transform { get { return trans; } }
		public bool activeSelf { get { return activeSelfFlag; } }
		public bool activeInHierarchy
		{
			get { return activeSelfFlag && (trans.parentT == null || trans.parentT.go.activeInHierarchy); }
		}
		internal bool Live { get { return !isAsset && !destroyed && activeInHierarchy; } }

		/// <summary>
		/// In this stub a destroyed object silently ignores the call. Unity throws a
		/// MissingReferenceException for it.
		/// </summary>
		public void SetActive(bool value)
		{
			if (activeSelfFlag == value || destroyed) return;
			bool before = Live;
			activeSelfFlag = value;
			Host.HierarchyChanged(this, before);
		}

		// ---- components ----
		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
		public Component AddComponent(Type type)
		{
			foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
				if (req.m_Type0 != null && GetComponentNoPlaceholder(req.m_Type0) == null) AddComponent(req.m_Type0);
			Component c = (Component)Activator.CreateInstance(type, true);
			c.go = this;
			components.Add(c);
			Serial.InitDefaults(c, 0);
			if (isPlaceholder) Placeholders.Prepare(c);
			if (Live) Host.Awaken(c);
			return c;
		}

		internal Component GetComponentNoPlaceholder(Type type)
		{
			foreach (Component c in components)
				if (type.IsInstanceOfType(c) && !c.destroyed) return c;
			return null;
		}
		/// <summary>
		/// On a placeholder object, a missing component that Placeholders.CanAdd allows is added
		/// and returned. Unity never adds components from GetComponent.
		/// </summary>
		public Component GetComponent(Type type)
		{
			Component c = GetComponentNoPlaceholder(type);
			if (c == null && isPlaceholder && !destroyed && Placeholders.CanAdd(type)) c = AddComponent(type);
			return c;
		}
		public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }

		public Component[] GetComponents(Type type)
		{
			var list = new List<Component>();
			foreach (Component c in components)
				if (type.IsInstanceOfType(c) && !c.destroyed) list.Add(c);
			return list.ToArray();
		}
		public T[] GetComponents<T>() { return Convert<T>(GetComponents(typeof(T))); }

		internal void CollectInChildren(Type type, bool includeInactive, List<Component> list)
		{
			if (!includeInactive && !activeInHierarchy) return;
			foreach (Component c in components)
				if (type.IsInstanceOfType(c) && !c.destroyed) list.Add(c);
			foreach (Transform child in trans.children.ToArray())
				child.go.CollectInChildren(type, includeInactive, list);
		}
		public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }
		public T[] GetComponentsInChildren<T>(bool includeInactive)
		{
			var list = new List<Component>();
			CollectInChildren(typeof(T), includeInactive, list);
			return Convert<T>(list.ToArray());
		}
		public T GetComponentInChildren<T>()
		{
			var list = new List<Component>();
			CollectInChildren(typeof(T), false, list);
			return list.Count > 0 ? (T)(object)list[0] : default(T);
		}

		internal static T[] Convert<T>(Component[] all)
		{
			T[] res = new T[all.Length];
			for (int i = 0; i < all.Length; i++) res[i] = (T)(object)all[i];
			return res;
		}

		// ---- messages ----
		public void SendMessage(string methodName) { SendMessage(methodName, null); }
		public void SendMessage(string methodName, object value)
		{
			bool found = false;
			foreach (Component c in components.ToArray())
				if (c is MonoBehaviour && !c.destroyed && Messages.Send((MonoBehaviour)c, methodName, value)) found = true;
			if (!found) Debug.LogError(name + ": no component of it takes the message " + methodName);
		}

		// ---- find ----
		public static GameObject Find(string name)
		{
			if (string.IsNullOrEmpty(name)) return null;
			bool fromRoot = name.StartsWith("/");
			string[] parts = name.TrimStart('/').Split(new[] { '/' }, 2);
			foreach (GameObject go in Host.AllLiveObjects())
			{
				if (!go.activeInHierarchy || go.name != parts[0]) continue;
				if (fromRoot && go.trans.parentT != null) continue;
				if (parts.Length == 1) return go;
				Transform t = go.trans.Find(parts[1]);
				if (t != null && t.go.activeInHierarchy) return t.go;
			}
			return null;
		}
	}
}
