/*
 * Vibrates an Android device once for 300 milliseconds through Unity's Java bridge, reaching the
 * vibrator system service from the current activity.
 */
using UnityEngine;

namespace ScenarioEngine
{
	public class VibratePlayer
	{
		//----------------------------------------------------------------------
		public VibratePlayer ()
		{
		}

		//----------------------------------------------------------------------
		public static void StartVibrate()
		{			
			// バイブレーションするミリ秒指定
			long milliseconds = 300;

			Debug.Log ("************************StartVibrate:0");
			
			AndroidJavaClass jclUnityPlayer = new AndroidJavaClass ("com.unity3d.player.UnityPlayer");  
			AndroidJavaObject joAndroidActivity = jclUnityPlayer.GetStatic<AndroidJavaObject> ("currentActivity");
			AndroidJavaObject joVibrator = joAndroidActivity.Call<AndroidJavaObject> ("getSystemService", "vibrator");
			Debug.Log ("************************StartVibrate:1");
			// Because milliseconds is a long, the call matches the Java vibrate(long) overload.
			joVibrator.Call ("vibrate", milliseconds);
			Debug.Log ("************************StartVibrate:2");
			// The wrappers are released in reverse order of creation, which frees their JNI
			// references.
			joVibrator.Dispose ();
			joAndroidActivity.Dispose ();
			jclUnityPlayer.Dispose ();
		}
	}
}
