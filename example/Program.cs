// The host example: plays Unity's part (paths, scene table, frames, input) for one scene of the game.
// dotnet run --project example -- --scene NAME [--data DIR] [--server DIR]
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Example
{
	public static class Program
	{
		public static int Main(string[] args)
		{
			string scene = "Title", data = null, server = null;
			for (int i = 0; i + 1 < args.Length; i += 2) {
				switch (args[i]) {
					case "--scene": scene = args[i + 1]; break;
					case "--data": data = args[i + 1]; break;
					case "--server": server = args[i + 1]; break;
					default: Console.Error.WriteLine("unknown option " + args[i]); return 2;
				}
			}
			if (server != null) {
				server = Path.GetFullPath(server);
			}
			if (data != null) {
				Directory.SetCurrentDirectory(data);
			}
			Host.Reset(Path.GetFullPath("userdata"));
			var gameServer = new GameServer.GameServerStandIn();
			if (server != null) {
				gameServer.Start(server, 0);
			}
			SceneTable.Register();
			Application.LoadLevel(scene);
			Host.Frames(2);

			string line;
			while (!Host.quitRequested && (line = Console.ReadLine()) != null) {
				string[] words = line.Trim().Split(new[] { ' ' }, 2, StringSplitOptions.RemoveEmptyEntries);
				if (words.Length == 0) {
					continue;
				}
				string arg = words.Length > 1 ? words[1] : "";
				switch (words[0]) {
					case "frames": Host.Frames(int.Parse(arg)); break;
					case "tap":
						if (!Host.Click(SceneTable.TouchArea)) Console.WriteLine("nothing to tap");
						Host.Frames(2);
						break;
					case "click":
						if (!Click(arg)) Console.WriteLine("no active object or button handler named " + arg);
						Host.Frames(2);
						break;
					case "key": Host.Key((KeyCode)Enum.Parse(typeof(KeyCode), arg)); Host.Frames(2); break;
					case "show": Console.Write(Show.Scene()); break;
					case "quit": Host.quitRequested = true; break;
					default: Console.WriteLine("commands: frames N, tap, click NAME, key NAME, show, quit"); break;
				}
			}
			gameServer.Stop();
			return 0;
		}

		/// <summary>`click NAME [N]`: the object NAME (the N-th of that name, a prefab's copy too), else a button handler.</summary>
		public static bool Click(string arg)
		{
			string[] words = arg.Split(' ');
			int n;
			if (words.Length == 2 && int.TryParse(words[1], out n)) {
				var found = new List<GameObject>();
				foreach (GameObject root in Host.ActiveRoots()) {
					foreach (Transform t in root.GetComponentsInChildren<Transform>()) {
						if (t.gameObject.activeInHierarchy && (t.name == words[0] || t.name == words[0] + "(Clone)")) {
							found.Add(t.gameObject);
						}
					}
				}
				if (n < 1 || n > found.Count) {
					return false;
				}
				found[n - 1].SendMessage("OnClick");
				return true;
			}
			return Host.Click(arg) || Host.Click(arg + "(Clone)") || PressButton(arg);
		}

		/// <summary>
		/// What a button of a missing prefab or scene would call: the public handler of that name on the open popup
		/// (the newest), else on the scene's manager.
		/// </summary>
		static bool PressButton(string handler)
		{
			var popups = Object.FindObjectsOfType(typeof(PopupBase));
			Object target = popups.Length > 0 ? popups[popups.Length - 1] : Object.FindObjectOfType(typeof(SceneManagerBase));
			MethodInfo method = target == null ? null : target.GetType().GetMethod(handler, BindingFlags.Public | BindingFlags.Instance, null, Type.EmptyTypes, null);
			if (method == null) {
				return false;
			}
			object result = method.Invoke(target, null);
			if (result is IEnumerator) {
				((MonoBehaviour)target).StartCoroutine((IEnumerator)result);
			}
			return true;
		}
	}
}
