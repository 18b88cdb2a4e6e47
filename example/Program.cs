// The host example: plays Unity's part (paths, scene table, frames, input) for one scene of the game.
// dotnet run --project example -- --scene NAME [--data DIR] [--server DIR]
using System;
using System.IO;
using System.Linq;
using UnityEngine;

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
			if (data != null) {
				Directory.SetCurrentDirectory(data);
			}
			Host.Reset(Path.GetFullPath("userdata"));
			var gameServer = new GameServer.GameServerStandIn();
			if (server != null) {
				gameServer.Start(Path.GetFullPath(server), 0);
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
						if (!Host.Click(arg)) Console.WriteLine("no active object named " + arg);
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
	}
}
