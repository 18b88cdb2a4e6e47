// Stand-in for UnityEngine (Unity engine API): coroutines, yield instructions and calling script methods by name.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	/// <summary>
	/// Coroutines advance in steps driven by the host's frame loop: Step runs a routine up to its
	/// next yield and pushes nested IEnumerators on a stack. A yielded Coroutine makes this one
	/// wait until the awaited one's Stop resumes it, and any other yield waits at least one frame
	/// (WaitForSeconds until Time.time reaches its end). Messages finds and caches script methods
	/// by name for life-cycle calls and SendMessage.
	/// </summary>
	public class YieldInstruction { }

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	/// <summary>Something a coroutine waits on until it is done (WWW).</summary>
	internal interface IWaitable { bool keepWaiting { get; } }

	public sealed class Coroutine : YieldInstruction
	{
		internal readonly MonoBehaviour owner;
		readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
		readonly List<Coroutine> waiters = new List<Coroutine>();
		internal object waitOn;
		internal int waitFrame;
		internal float waitUntil;
		internal bool done;

		internal Coroutine(MonoBehaviour owner, IEnumerator routine)
		{
			this.owner = owner;
			stack.Push(routine);
		}

		/// <summary>Whether the thing waited on lets the coroutine go on now.</summary>
		internal bool Ready()
		{
			if (waitOn is Coroutine || Time.frameCount <= waitFrame) return false;
			if (waitOn is WaitForSeconds) return Time.time >= waitUntil;
			if (waitOn is IWaitable) return !((IWaitable)waitOn).keepWaiting;
			return true;
		}

		/// <summary>Runs the routine up to its next yield.</summary>
		internal void Step()
		{
			waitOn = null;
			while (!done)
			{
				if (owner == null || !owner.gameObject.Live) { Stop(); return; }
				IEnumerator top = stack.Peek();
				bool moved;
				try { moved = top.MoveNext(); }
				catch (Exception e) { Debug.LogException(e); Stop(); return; }
				if (done) return;
				if (!moved)
				{
					stack.Pop();
					if (stack.Count == 0) { Stop(); return; }
					continue;
				}
				object y = top.Current;
				if (y is IEnumerator) { stack.Push((IEnumerator)y); continue; }
				Coroutine c = y as Coroutine;
				if (c != null)
				{
					if (c.done) continue;
					waitOn = c;
					c.waiters.Add(this);
					return;
				}
				waitOn = y;
				waitFrame = Time.frameCount;
				if (y is WaitForSeconds) waitUntil = Time.time + ((WaitForSeconds)y).seconds;
				return;
			}
		}

		internal void Stop()
		{
			if (done) return;
			done = true;
			Host.coroutines.Remove(this);
			foreach (Coroutine w in waiters.ToArray())
				if (!w.done && w.waitOn == this) w.Step();
		}
	}

	/// <summary>Calls script methods by name, like Unity does for messages (any access level, base classes too).</summary>
	internal static class Messages
	{
		static readonly Dictionary<string, MethodInfo[]> cache = new Dictionary<string, MethodInfo[]>();
		const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

		static MethodInfo[] Find(Type type, string name)
		{
			string key = type.AssemblyQualifiedName + ":" + name;
			MethodInfo[] found;
			if (cache.TryGetValue(key, out found)) return found;
			var list = new List<MethodInfo>();
			for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
			{
				foreach (MethodInfo m in t.GetMethods(Flags))
					if (m.Name == name && !m.IsGenericMethodDefinition && m.GetParameters().Length <= 1) list.Add(m);
				if (list.Count > 0) break;
			}
			found = list.ToArray();
			cache[key] = found;
			return found;
		}

		static MethodInfo Pick(MethodInfo[] ms, object value, bool withValue)
		{
			MethodInfo none = null;
			foreach (MethodInfo m in ms)
			{
				ParameterInfo[] ps = m.GetParameters();
				if (ps.Length == 0) { if (none == null) none = m; continue; }
				if (!withValue) continue;
				Type pt = ps[0].ParameterType;
				if (value == null ? !pt.IsValueType : pt.IsInstanceOfType(value)) return m;
			}
			return none;
		}

		static object Invoke(MonoBehaviour target, MethodInfo m, object value, out bool ok)
		{
			ok = true;
			try { return m.Invoke(target, m.GetParameters().Length == 0 ? null : new[] { value }); }
			catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); ok = false; return null; }
		}

		/// <summary>Life-cycle message without arguments; an IEnumerator result runs as a coroutine.</summary>
		internal static void Call(MonoBehaviour target, string name)
		{
			MethodInfo m = Pick(Find(target.GetType(), name), null, false);
			if (m == null) return;
			bool ok;
			object r = Invoke(target, m, null, out ok);
			if (r is IEnumerator && target.gameObject.Live) target.StartCoroutine((IEnumerator)r);
		}

		internal static bool Has(MonoBehaviour target, string name) { return Find(target.GetType(), name).Length > 0; }

		/// <summary>SendMessage to one script; false when it has no such method.</summary>
		internal static bool Send(MonoBehaviour target, string name, object value)
		{
			MethodInfo m = Pick(Find(target.GetType(), name), value, true);
			if (m == null) return false;
			bool ok;
			object r = Invoke(target, m, value, out ok);
			if (r is IEnumerator && target.gameObject.Live) target.StartCoroutine((IEnumerator)r);
			return true;
		}
	}
}
