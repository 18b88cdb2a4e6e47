// Stand-in for Flurry analytics (FlurryAgent and the UniLib wrapper around it): logs each call, sends nothing.
using UnityEngine;

namespace Obnedor.UniLib
{
	public static class FlurrySettings
	{
		/// <summary>The app's Flurry id (the stand-in's own: there is no Flurry account here).</summary>
		public static string CurrentFlurryAppID
		{
			get { return "stand-in"; }
		}
	}
}

namespace UniLibInternal
{
	public static class FlurryWrapper
	{
		public static void Init(string appId)
		{
			Debug.Log("Flurry: Init " + appId);
		}

		public static void StartSessionWithErrorReportingFlag(string appId)
		{
			Debug.Log("Flurry: StartSession " + appId);
		}

		public static void LogEvent(string eventName)
		{
			Debug.Log("Flurry: LogEvent " + eventName);
		}

		public static void EndSession()
		{
			Debug.Log("Flurry: EndSession");
		}
	}
}
