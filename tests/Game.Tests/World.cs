using System;
using System.IO;
using UnityEngine;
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

		public void Write(string path, string text)
		{
			string full = Path.Combine(dir, path);
			Directory.CreateDirectory(Path.GetDirectoryName(full));
			File.WriteAllText(full, text);
		}

		public void Dispose()
		{
			Host.Reset(null);
			Directory.SetCurrentDirectory(oldDir);
			try { Directory.Delete(dir, true); } catch (IOException) { }
		}
	}
}
