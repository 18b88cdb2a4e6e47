// Stand-in for UnityEngine (Unity engine API): Input, fed by the host (Host.Tap, Host.Key).
using System.Collections.Generic;

namespace UnityEngine
{
	public enum KeyCode { None = 0, Escape = 27 }

	public static class Input
	{
		static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>();
		static bool mouseDown, mouseHeld, mouseUp;

		internal static void Clear() { keysDown.Clear(); mouseDown = mouseHeld = mouseUp = false; }
		internal static void NextFrame(HashSet<KeyCode> keys, bool tap)
		{
			keysDown.Clear();
			keysDown.UnionWith(keys);
			mouseUp = mouseHeld;
			mouseDown = mouseHeld = tap;
		}

		public static bool GetKeyDown(KeyCode key) { return keysDown.Contains(key); }
		public static bool GetMouseButtonDown(int button) { return button == 0 && mouseDown; }
		public static bool GetMouseButton(int button) { return button == 0 && mouseHeld; }
		public static bool GetMouseButtonUp(int button) { return button == 0 && mouseUp; }
		public static Vector3 mousePosition { get { return new Vector3(Screen.width / 2f, Screen.height / 2f, 0); } }
	}
}
