// Stand-in for UnityEngine (Unity engine API): Component, Transform, Behaviour, MonoBehaviour, ScriptableObject.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Component : Object
	{
		internal GameObject go;

		public GameObject gameObject { get { return go; } }
		public Transform transform { get { return go.transform; } }
		public override string name { get { return go != null ? go.name : base.name; } set { if (go != null) go.name = value; else base.name = value; } }
		public string tag { get { return go.tag; } set { go.tag = value; } }

		public T GetComponent<T>() { return go.GetComponent<T>(); }
		public T[] GetComponents<T>() { return go.GetComponents<T>(); }
		public T[] GetComponentsInChildren<T>() { return go.GetComponentsInChildren<T>(false); }
		public T[] GetComponentsInChildren<T>(bool includeInactive) { return go.GetComponentsInChildren<T>(includeInactive); }
		public T GetComponentInChildren<T>() { return go.GetComponentInChildren<T>(); }

		public void SendMessage(string methodName) { go.SendMessage(methodName, null); }
		public void SendMessage(string methodName, object value) { go.SendMessage(methodName, value); }
	}

	public class Transform : Component, IEnumerable
	{
		internal Transform parentT;
		internal readonly List<Transform> children = new List<Transform>();

		public Vector3 localPosition { get; set; }
		public Quaternion localRotation { get; set; } = Quaternion.identity;
		public Vector3 localScale { get; set; } = Vector3.one;

		public Transform parent { get { return parentT; } set { SetParent(value, true); } }
		public void SetParent(Transform p) { SetParent(p, true); }
		public void SetParent(Transform p, bool worldPositionStays)
		{
			if (p == parentT || p == this) return;
			for (Transform t = p; t != null; t = t.parentT) if (t == this) return;
			bool before = go.Live;
			Vector3 wp = position, ws = lossyScale;
			Quaternion wr = rotation;
			if (parentT != null) parentT.children.Remove(this);
			else Host.roots.Remove(go);
			parentT = p;
			if (p != null) p.children.Add(this);
			else if (!go.isAsset) Host.roots.Add(go);
			if (worldPositionStays)
			{
				Quaternion inv = p != null ? Quaternion.Inverse(p.rotation) : Quaternion.identity;
				Vector3 ps = p != null ? p.lossyScale : Vector3.one;
				Vector3 rel = inv * (wp - (p != null ? p.position : Vector3.zero));
				localPosition = new Vector3(Div(rel.x, ps.x), Div(rel.y, ps.y), Div(rel.z, ps.z));
				localRotation = inv * wr;
				localScale = new Vector3(Div(ws.x, ps.x), Div(ws.y, ps.y), Div(ws.z, ps.z));
			}
			Host.HierarchyChanged(go, before);
		}
		static float Div(float a, float b) { return b == 0 ? 0 : a / b; }

		public Vector3 position
		{
			get { return parentT == null ? localPosition : parentT.position + parentT.rotation * Vector3.Scale(parentT.lossyScale, localPosition); }
			set
			{
				if (parentT == null) { localPosition = value; return; }
				Vector3 rel = Quaternion.Inverse(parentT.rotation) * (value - parentT.position), ps = parentT.lossyScale;
				localPosition = new Vector3(Div(rel.x, ps.x), Div(rel.y, ps.y), Div(rel.z, ps.z));
			}
		}
		public Quaternion rotation
		{
			get { return parentT == null ? localRotation : parentT.rotation * localRotation; }
			set { localRotation = parentT == null ? value : Quaternion.Inverse(parentT.rotation) * value; }
		}
		internal Vector3 lossyScale { get { return parentT == null ? localScale : Vector3.Scale(parentT.lossyScale, localScale); } }

		public Transform root { get { Transform t = this; while (t.parentT != null) t = t.parentT; return t; } }
		public int childCount { get { return children.Count; } }
		public Transform GetChild(int index) { return children[index]; }
		public Transform Find(string name)
		{
			Transform t = this;
			foreach (string part in name.Split('/'))
			{
				Transform next = null;
				foreach (Transform c in t.children) if (c.go.name == part) { next = c; break; }
				if (next == null) return null;
				t = next;
			}
			return t;
		}
		public Transform FindChild(string name) { return Find(name); }
		public bool IsChildOf(Transform parent)
		{
			for (Transform t = this; t != null; t = t.parentT) if (t == parent) return true;
			return false;
		}
		/// <summary>
		/// Moving, turning or scaling never sets this in the stub. Unity sets it to true whenever
		/// the transform changes.
		/// </summary>
		public bool hasChanged { get; set; } = true;
		public IEnumerator GetEnumerator() { return children.ToArray().GetEnumerator(); }
	}

	public class Behaviour : Component
	{
		internal bool enabledFlag = true;
		public bool enabled
		{
			get { return enabledFlag; }
			set
			{
				if (enabledFlag == value) return;
				enabledFlag = value;
				MonoBehaviour mb = this as MonoBehaviour;
				if (mb != null && go != null && go.Live && mb.awoken) Host.SetEnabledState(mb, value);
			}
		}
		internal bool isActiveAndEnabled { get { return enabledFlag && go != null && go.Live; } }
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool awoken, started, onEnabled;

		public Coroutine StartCoroutine(IEnumerator routine)
		{
			if (routine == null) return null;
			if (go == null || !go.Live)
			{
				Debug.LogError("StartCoroutine on " + name + ": the object is not active, nothing runs");
				return null;
			}
			var co = new Coroutine(this, routine);
			Host.coroutines.Add(co);
			co.Step();
			return co;
		}

	}

	public class ScriptableObject : Object
	{
		public static T CreateInstance<T>() where T : ScriptableObject { return (T)CreateInstance(typeof(T)); }
		/// <summary>
		/// In this stub the new object gets no Awake or OnEnable call. Unity calls both on it when
		/// it is created.
		/// </summary>
		public static ScriptableObject CreateInstance(Type type)
		{
			var so = (ScriptableObject)Activator.CreateInstance(type, true);
			Serial.InitDefaults(so, 0);
			return so;
		}
	}
}
