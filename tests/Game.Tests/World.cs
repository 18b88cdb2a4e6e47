using System;
using System.IO;
using System.Linq;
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
			// A new folder per world keeps one test's files and saves away from the next.
			dir = Path.Combine(Path.GetTempPath(), "gametest-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(dir);
			// Relative data paths resolve against this folder. Dispose restores the previous
			// directory.
			Directory.SetCurrentDirectory(dir);
			Host.echoLog = false;
			Host.Reset(Path.Combine(dir, "userdata"));
			// A minimal path list, with empty define and top files where utilPath and the file
			// names point.
			Write("pathlist.json", "{\"basePath\":\"\",\"imagePath\":\"images/\",\"scriptPath\":\"scripts/\",\"soundPath\":\"sound/\",\"utilPath\":\"util/\","
				+ "\"defineFilename\":\"define.txt\",\"topScriptFilename\":\"top.txt\",\"firstScriptFilename\":\"first.txt\"}");
			Write("jp/util/define.txt", "");
			Write("jp/util/top.txt", "");
		}

		GameServer.GameServerStandIn server;

		/// <summary>The game-server stand-in answering from a folder of this world (data: CODE.json, envelope: CODE.envelope.json).</summary>
		public GameServer.GameServerStandIn Server(params string[] codeAndJson)
		{
			// Arguments are read in code/answer pairs. A trailing odd argument is ignored.
			for (int i = 0; i + 1 < codeAndJson.Length; i += 2) {
				Write("server/" + codeAndJson[i], codeAndJson[i + 1]);
			}
			// The server starts once per world, on port 0. Later calls only rewrite answer files,
			// which lets a test change answers midway.
			if (server == null) {
				Directory.CreateDirectory(Path.Combine(dir, "server"));
				server = new GameServer.GameServerStandIn();
				server.Start(Path.Combine(dir, "server"), 0);
			}
			return server;
		}

		/// <summary>The codes of the requests the server got, in order.</summary>
		public string[] Codes()
		{
			return server.Requests.Select(r => r.Code).ToArray();
		}

		/// <summary>A form (else query) field of the last request with that code.</summary>
		public string Param(string code, string name)
		{
			// Last throws if no request with that code was made.
			var r = server.Requests.Last(q => q.Code == code);
			string v;
			// The form field is tried first, then the query field.
			return r.Form.TryGetValue(name, out v) ? v : r.Query[name];
		}

		/// <summary>Starts a scene as the host does (the host example's scene table) and runs frames.</summary>
		public void Load(string scene, int frames = 200)
		{
			// Registered on every load so that each scene name resolves as it does in the host
			// example.
			Example.SceneTable.Register();
			Application.LoadLevel(scene);
			Host.Frames(frames);
		}

		/// <summary>Plays a script in GameMain (the game starts at cp1/0000.txt), with the files that <paramref name="files"/> writes.</summary>
		public static World Play(string script, Action<World> files = null, int frames = 200)
		{
			var world = new World();
			world.Server("main_status.json", TitleTests.MainStatus);
			world.Write("jp/scripts/cp1/0000.txt", script);
			files?.Invoke(world);
			world.Load("GameMain", frames);
			return world;
		}

		/// <summary>A tap on GameMain's touch area (turns the page).</summary>
		public static void Tap(int frames = 120)
		{
			Host.Click(Example.SceneTable.TouchArea);
			Host.Frames(frames);
		}

		/// <summary>The game starts again on the same data folder: it resumes at the autosaved page.</summary>
		public static void Restart()
		{
			Host.Reset(null);
			Host.Frames(1);
			Example.SceneTable.Register();
			Application.LoadLevel("GameMain");
			Host.Frames(200);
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

		/// <summary>A placeholder picture: the PNG signature and IHDR with its size (all the engine stand-in reads).</summary>
		public void Png(string path, int width, int height)
		{
			Write(path, "");
			// Write creates the folders. The bytes are the 8-byte PNG signature, chunk length 13,
			// "IHDR", then width and height big-endian. A width of 640 becomes 0, 0, 2, 128.
			File.WriteAllBytes(Path.Combine(dir, path), new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G', 13, 10, 26, 10, 0, 0, 0, 13, (byte)'I', (byte)'H', (byte)'D', (byte)'R',
				(byte)(width >> 24), (byte)(width >> 16), (byte)(width >> 8), (byte)width, (byte)(height >> 24), (byte)(height >> 16), (byte)(height >> 8), (byte)height });
		}

		public void Dispose()
		{
			if (server != null) {
				server.Stop();
			}
			Host.Reset(null);
			Directory.SetCurrentDirectory(oldDir);
			// A folder that cannot be deleted is left behind rather than failing the test.
			try { Directory.Delete(dir, true); } catch (IOException) { }
		}
	}
}
