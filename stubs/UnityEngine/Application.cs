// Stand-in for UnityEngine (Unity engine API): Application, Debug, Time, Screen, SystemInfo, Profiler, Android bridge.
using System;
using System.IO;

namespace UnityEngine
{
	public enum RuntimePlatform { OSXEditor, OSXPlayer, WindowsPlayer, WindowsEditor, IPhonePlayer, Android }
	public enum SystemLanguage { English, Japanese }
	public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }
	public enum LogType { Error, Assert, Warning, Log, Exception }
	public enum ScreenOrientation { Portrait, LandscapeLeft }

	public static class Application
	{
		public delegate void LogCallback(string condition, string stackTrace, LogType type);
		internal static string loadedLevelNameValue = "";
		static int frameRate = -1;

		internal static void Reset()
		{
			logMessageReceived = null;
			loadedLevelNameValue = "";
			frameRate = -1;
		}

		public static RuntimePlatform platform { get { return Host.platform; } }
		public static bool isPlaying { get { return true; } }
		public static bool isEditor { get { return false; } }
		public static NetworkReachability internetReachability { get { return Host.internetReachability; } }
		public static int targetFrameRate { get { return frameRate; } set { frameRate = value; } }
		public static string persistentDataPath { get { return Host.PersistentPath(); } }
		public static string temporaryCachePath
		{
			get { string p = Path.Combine(Host.PersistentPath(), "cache"); Directory.CreateDirectory(p); return p; }
		}
		public static string loadedLevelName { get { return loadedLevelNameValue; } }

		/// <summary>The scene changes at the end of the current frame.</summary>
		public static void LoadLevel(string name) { Host.RequestLevel(name); }
		/// <summary>By index into Host.levelNames (Unity's build settings list).</summary>
		public static void LoadLevel(int index)
		{
			if (index >= 0 && index < Host.levelNames.Length) Host.RequestLevel(Host.levelNames[index]);
			else Debug.LogError("no scene stands at index " + index + " of the level list");
		}
		/// <summary>
		/// Only logs the address, unlike Unity, which opens it.
		/// </summary>
		public static void OpenURL(string url) { Debug.Log("OpenURL: " + url); }
		public static void Quit() { Host.quitRequested = true; Debug.Log("Application.Quit"); }

		public static event LogCallback logMessageReceived;

		static bool inCallback;
		internal static void CallLogCallbacks(string condition, string stackTrace, LogType type)
		{
			if (inCallback) return;
			inCallback = true;
			try
			{
				if (logMessageReceived != null) logMessageReceived(condition, stackTrace, type);
			}
			catch (Exception e) { Host.Log.Add("Exception: (in log callback) " + e.Message); Console.Error.WriteLine("Exception: (in log callback) " + e); }
			finally { inCallback = false; }
		}
	}

	public static class Debug
	{
		static void Write(LogType type, string prefix, string message, string stackTrace)
		{
			string line = prefix + message;
			Host.Log.Add(line);
			if (Host.echoLog) Console.Error.WriteLine(line.Replace("\r", "").Replace("\n", "\\n"));
			Application.CallLogCallbacks(message, stackTrace, type);
		}
		static string Text(object message) { return message == null ? "Null" : message.ToString(); }

		public static void Log(object message) { Write(LogType.Log, "Log: ", Text(message), ""); }
		public static void LogWarning(object message) { Write(LogType.Warning, "Warning: ", Text(message), ""); }
		public static void LogError(object message) { Write(LogType.Error, "Error: ", Text(message), ""); }
		public static void LogException(Exception exception)
		{
			Write(LogType.Exception, "Exception: ", exception.GetType().Name + ": " + exception.Message, exception.StackTrace ?? "");
		}
	}

	public static class Time
	{
		static float dt = 1f / 60f;
		public static float deltaTime { get { return dt; } }
		public static float time { get; private set; }
		/// <summary>
		/// Returns game time advanced per frame, unlike Unity, where this is wall-clock time since
		/// start.
		/// </summary>
		public static float realtimeSinceStartup { get { return time; } }
		public static int frameCount { get; private set; }

		internal static void Advance(float delta)
		{
			dt = delta;
			if (frameCount > 0) time += delta;
			frameCount++;
		}
		internal static void Reset() { time = 0; frameCount = 0; dt = 1f / Host.fps; }
	}

	public struct Resolution
	{
		public int width, height;
	}

	public static class Screen
	{
		static ScreenOrientation screenOrientation = ScreenOrientation.LandscapeLeft;
		public static int width { get { return Host.screenWidth; } }
		public static int height { get { return Host.screenHeight; } }
		/// <summary>
		/// Always 160 here, unlike Unity, which reports the device's value.
		/// </summary>
		public static float dpi { get { return 160f; } }
		public static Resolution currentResolution { get { return new Resolution { width = Host.screenWidth, height = Host.screenHeight }; } }
		public static ScreenOrientation orientation { get { return screenOrientation; } set { screenOrientation = value; } }
	}

	public static class SystemInfo
	{
		/// <summary>
		/// Always 2048 here, unlike Unity, which reports the device's memory.
		/// </summary>
		public static int systemMemorySize { get { return 2048; } }
	}

	public static class Profiler
	{
		public static uint usedHeapSize { get { return (uint)Math.Min(GC.GetTotalMemory(false), uint.MaxValue); } }
	}

	/// <summary>Java bridge of Android builds; there is no Java VM here, so calls do nothing.</summary>
	public class AndroidJavaObject : IDisposable
	{
		public AndroidJavaObject(string className, params object[] args) { }
		public T Call<T>(string methodName, params object[] args) { return Nothing<T>(); }
		public void Call(string methodName, params object[] args) { }
		public T GetStatic<T>(string fieldName) { return Nothing<T>(); }
		public T CallStatic<T>(string methodName, params object[] args) { return Nothing<T>(); }
		public void Dispose() { }
		static T Nothing<T>()
		{
			// Asking for an AndroidJavaObject gives a new no-op object rather than null, so
			// chained calls keep doing nothing.
			if (typeof(T) == typeof(AndroidJavaObject)) return (T)(object)new AndroidJavaObject("null");
			return default(T);
		}
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className) : base(className) { }
	}
}
