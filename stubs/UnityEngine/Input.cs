// Stand-in for UnityEngine (Unity engine API): Input, fed by the host (Host.Key).
using System.Collections.Generic;

namespace UnityEngine
{
	public enum KeyCode { None = 0, Escape = 27 }

	public static class Input
	{
		static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>();

		internal static void Clear() { keysDown.Clear(); }
		internal static void NextFrame(HashSet<KeyCode> keys)
		{
			keysDown.Clear();
			keysDown.UnionWith(keys);
		}

		public static bool GetKeyDown(KeyCode key) { return keysDown.Contains(key); }
	}
}
