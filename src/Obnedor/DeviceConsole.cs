/*
 * Thin wrapper that forwards each message straight to Unity's Debug.Log.
 */
using UnityEngine;

namespace Obnedor
{
	/// <summary>
	/// 端末のコンソールへのログ出力
	/// </summary>
	public static class DeviceConsole
	{
		public static void Log(string message)
		{
			Debug.Log(message);
		}
	}
}
