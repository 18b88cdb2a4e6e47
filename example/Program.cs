// The host example: plays Unity's part (paths, scene table, frames, input) for one scene of the game.
// dotnet run --project example -- --scene NAME [--data DIR] [--server DIR] [--param KEY=VALUE ...]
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
			var parameters = new List<string>();
			// Options are read in pairs, so a last option without a value is ignored rather than
			// rejected.
			for (int i = 0; i + 1 < args.Length; i += 2) {
				switch (args[i]) {
					case "--scene": scene = args[i + 1]; break;
					case "--data": data = args[i + 1]; break;
					case "--server": server = args[i + 1]; break;
					case "--param": parameters.Add(args[i + 1]); break;
					default: Console.Error.WriteLine("unknown option " + args[i]); return 2;
				}
			}
			// Made absolute before the working directory changes, so a relative --server still
			// means the same place after --data.
			if (server != null) {
				server = Path.GetFullPath(server);
			}
			if (data != null) {
				Directory.SetCurrentDirectory(data);
			}
			// Resolved after the directory change, so with --data the user data lives inside DIR.
			Host.Reset(Path.GetFullPath("userdata"));
			var gameServer = new GameServer.GameServerStandIn();
			if (server != null) {
				gameServer.Start(server, 0);
			}
			SceneTable.Register();
			// what the scene before would have handed on
			foreach (string parameter in parameters) {
				// Only the first '=' splits, so a value may itself hold '='; a bare KEY stores an
				// empty string.
				string[] pair = parameter.Split(new[] { '=' }, 2);
				Obnedor.DataManager.GetDataManager().nextSceneParam[pair[0]] = pair.Length > 1 ? pair[1] : "";
			}
			Application.LoadLevel(scene);
			Host.Frames(2);

			string line;
			while (!Host.quitRequested && (line = Console.ReadLine()) != null) {
				// At most two parts: the command word and the whole rest, so a `set` value keeps
				// its inner spaces.
				string[] words = line.Trim().Split(new[] { ' ' }, 2, StringSplitOptions.RemoveEmptyEntries);
				if (words.Length == 0) {
					continue;
				}
				string arg = words.Length > 1 ? words[1] : "";
				switch (words[0]) {
					case "frames":
						// A non-number prints the usage and runs no frames.
						if (int.TryParse(arg, out int count)) Host.Frames(count);
						else Console.WriteLine("frames takes a number: frames N");
						break;
					case "tap":
						if (!Host.Click(SceneTable.TouchArea)) Console.WriteLine("nothing to tap");
						Host.Frames(2);
						break;
					case "click":
						if (!Click(arg)) Console.WriteLine("no active object or button handler named " + arg);
						Host.Frames(2);
						break;
					case "set":
						if (!Set(arg)) Console.WriteLine("no active input, slider or list item for " + arg);
						Host.Frames(2);
						break;
					case "key":
						// The name must match a KeyCode member as written; the match is
						// case-sensitive.
						if (Enum.TryParse(arg, out KeyCode key)) { Host.Key(key); Host.Frames(2); }
						else Console.WriteLine("no key named " + arg);
						break;
					case "show": Console.Write(Show.Scene()); break;
					case "quit": Host.quitRequested = true; break;
					default: Console.WriteLine("commands: frames N, tap, click NAME, set NAME VALUE, key NAME, show, quit"); break;
				}
			}
			gameServer.Stop();
			return 0;
		}

		/// <summary>
		/// `set NAME VALUE`: the newest active UIInput, UISlider or UIPopupList named NAME takes VALUE as typing, a drag or a
		/// pick (of one of its items) would give it.
		/// </summary>
		public static bool Set(string arg)
		{
			string[] words = arg.Split(new[] { ' ' }, 2);
			string value = words.Length > 1 ? words[1] : "";
			// The last match wins, so of several objects with the same name, the one found last is
			// used.
			MonoBehaviour target = Host.ActiveRoots().SelectMany(r => r.GetComponentsInChildren<MonoBehaviour>())
				.LastOrDefault(mb => mb.name == words[0] && (mb is UIInput || mb is UISlider || mb is UIPopupList));
			float number;
			// A slider value is parsed with the invariant culture, so "0.5" works under any
			// locale. A list only takes one of its own items. Anything else, or no target at all,
			// fails.
			if (target is UIInput) {
				((UIInput)target).value = value;
			} else if (target is UISlider && float.TryParse(value, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out number)) {
				((UISlider)target).value = number;
			} else if (target is UIPopupList && ((UIPopupList)target).items.Contains(value)) {
				((UIPopupList)target).value = value;
			} else {
				return false;
			}
			return true;
		}

		// the scenes' list items: the gallery's pictures, the save slots, the endings, the flowchart's nodes
		static readonly Type[] ListItems = { typeof(GalleryButtonFrame), typeof(MainMenuLoadFrame), typeof(MainMenuEndListFrame), typeof(FlowButton) };

		/// <summary>
		/// `click NAME [N]`: the object NAME (the N-th of that name, a prefab's copy too); else NAME is what a button of a
		/// missing prefab or scene would call: the public handler of that name on the open popup (the newest), else on the
		/// N-th object that has it of the scene's manager and the scene's list items.
		/// </summary>
		public static bool Click(string arg)
		{
			// N is read only in the two-word form, and a non-number N rejects the command.
			string[] words = arg.Split(' ');
			int n = 0;
			if (words.Length == 2 && !int.TryParse(words[1], out n)) {
				return false;
			}
			var objects = new List<GameObject>();
			var handlers = new List<MonoBehaviour>();
			foreach (GameObject root in Host.ActiveRoots()) {
				foreach (Transform t in root.GetComponentsInChildren<Transform>()) {
					// A prefab instance keeps its name with "(Clone)" added, so both forms match.
					if (t.name == words[0] || t.name == words[0] + "(Clone)") {
						objects.Add(t.gameObject);
					}
				}
				foreach (MonoBehaviour mb in root.GetComponentsInChildren<MonoBehaviour>()) {
					// A handler must be on a popup, a scene manager type or a list item type, and
					// it needs a public parameterless instance method of that name.
					if ((mb is PopupBase || SceneTable.managers.ContainsValue(mb.GetType()) || ListItems.Contains(mb.GetType()))
						&& mb.GetType().GetMethod(words[0], BindingFlags.Public | BindingFlags.Instance, null, Type.EmptyTypes, null) != null) {
						handlers.Add(mb);
					}
				}
			}
			// Named objects take precedence over handlers. N counts from 1; a missing N, or one of
			// 0 or below, picks the last object found.
			if (objects.Count > 0) {
				if (n > objects.Count) {
					return false;
				}
				(n > 0 ? objects[n - 1] : objects[objects.Count - 1]).SendMessage("OnClick");
				return true;
			}
			MonoBehaviour popup = handlers.LastOrDefault(h => h is PopupBase);
			// With N, the count runs over all handlers in found order, popups included. Without N,
			// the last popup is used, or else the first handler.
			MonoBehaviour target = n > 0 ? (n <= handlers.Count ? handlers[n - 1] : null) : popup ?? handlers.FirstOrDefault();
			if (target == null) {
				return false;
			}
			object result = target.GetType().GetMethod(words[0], Type.EmptyTypes).Invoke(target, null);
			// A coroutine handler does nothing until it is started, so it is started on the
			// target.
			if (result is IEnumerator) {
				target.StartCoroutine((IEnumerator)result);
			}
			return true;
		}
	}
}
