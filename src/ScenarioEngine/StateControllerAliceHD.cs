/*
 * Holds two flags on the singleton instance: a vibration setting that starts true and a
 * loop-vibrate flag that starts false. Both are exposed as static properties that read and write
 * that instance's fields.
 */
using UnityEngine;

namespace ScenarioEngine
{
	/// <summary>
	/// Alice特別対応を纏めたコントローラクラス
	/// </summary>
	public class StateControllerAliceHD : Singleton<StateControllerAliceHD>
	{
		#region member variable
		/// <summary>
		/// [SE-110]効果音の鳴動が途中で停止する現象を防ぐ為に追加
		/// </summary>
		private bool _isLoopVibrate	= false;
		
		/// バイブ設定
		private bool _vibratesetting = true;
		
		#endregion
		
		#region accsessor
		/// <summary>
		/// バイブ設定値へのアクセス
		/// </summary>
		public static bool VibrateSetting 
		{
			set {instance._vibratesetting = value;}
			get {return instance._vibratesetting;}
		}

		/// <summary>
		/// [SE-110]効果音の鳴動が途中で停止する現象を防ぐ為に追加
		/// </summary>
		public static bool isLoopVibrate
		{
			set { instance._isLoopVibrate = value; }
			get { return instance._isLoopVibrate;  }
		}
		#endregion
		
	}
}
