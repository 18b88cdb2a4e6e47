/*
 * Exposes the app and resource version strings read from the UniLibSettings asset, plus a numeric
 * platform code, as static read-only values.
 */
using UnityEngine;
using Obnedor.UniLib;

namespace Obnedor
{
	/// <summary>
	/// アプリの情報（サーバーへのリクエストに付ける）
	/// </summary>
	public static class ApplicationInfo
	{
		/// <summary>アプリバージョン</summary>
		public static string AppVersion
		{
			get { return UniLibSettings.GetInstance().AppVersion; }
		}

		/// <summary>リソースバージョン</summary>
		public static string ResourceVersion
		{
			get { return UniLibSettings.GetInstance().ResourceVersion; }
		}

		/// <summary>プラットフォームID（1:iOS 2:Android 0:その他）</summary>
		public static int PlatformID
		{
			get
			{
				// Editor, desktop and every other platform fall to the default branch and report
				// 0.
				switch(Application.platform)
				{
				case RuntimePlatform.IPhonePlayer:
					return 1;
				case RuntimePlatform.Android:
					return 2;
				default:
					return 0;
				}
			}
		}
	}
}
