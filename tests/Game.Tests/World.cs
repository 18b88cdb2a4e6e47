using System;
using System.IO;
using UnityEngine;
using Object = UnityEngine.Object;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
	/// <summary>A fresh engine world in a temp folder that stands for the game's data folder (--data DIR).</summary>
	public sealed class World : IDisposable
	{
		public readonly string dir;
		readonly string oldDir = Directory.GetCurrentDirectory();

		public World()
		{
			dir = Path.Combine(Path.GetTempPath(), "gametest-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(dir);
			Directory.SetCurrentDirectory(dir);
			Host.echoLog = false;
			Host.Reset(Path.Combine(dir, "userdata"));
			Write("pathlist.json", "{\"basePath\":\"\",\"imagePath\":\"images/\",\"scriptPath\":\"scripts/\",\"soundPath\":\"sound/\",\"utilPath\":\"util/\","
				+ "\"defineFilename\":\"define.txt\",\"topScriptFilename\":\"top.txt\",\"firstScriptFilename\":\"first.txt\"}");
			Write("jp/util/define.txt", "");
			Write("jp/util/top.txt", "");
		}

		GameServer.GameServerStandIn server;

		/// <summary>The game-server stand-in answering from a folder of this world (data: CODE.json, envelope: CODE.envelope.json).</summary>
		public GameServer.GameServerStandIn Server(params string[] codeAndJson)
		{
			for (int i = 0; i + 1 < codeAndJson.Length; i += 2) {
				Write("server/" + codeAndJson[i], codeAndJson[i + 1]);
			}
			if (server == null) {
				Directory.CreateDirectory(Path.Combine(dir, "server"));
				server = new GameServer.GameServerStandIn();
				server.Start(Path.Combine(dir, "server"), 0);
			}
			return server;
		}

		/// <summary>Starts a scene as the host does (the host example's scene table) and runs frames.</summary>
		public void Load(string scene, int frames = 200)
		{
			Example.SceneTable.Register();
			Application.LoadLevel(scene);
			Host.Frames(frames);
		}

		public T Find<T>() where T : Object
		{
			return Object.FindObjectOfType(typeof(T)) as T;
		}

		public void Write(string path, string text)
		{
			string full = Path.Combine(dir, path);
			Directory.CreateDirectory(Path.GetDirectoryName(full));
			File.WriteAllText(full, text);
		}

		public void Dispose()
		{
			if (server != null) {
				server.Stop();
			}
			Host.Reset(null);
			Directory.SetCurrentDirectory(oldDir);
			try { Directory.Delete(dir, true); } catch (IOException) { }
		}
	}
}
