/*
 * Keeps at most one indicator alive through a static instance. Show builds it from a Resources
 * prefab on first call and resets its countdown, Stop destroys it and clears the reference, and
 * Update calls Stop once the time limit has elapsed.
 */
using UnityEngine;

using Obnedor.UniLib;

namespace Obnedor {

	/// <summary>
	/// 通信中インジケータ（同時に1つだけ表示する）
	/// </summary>
	public class Indicator : MonoBehaviour {

		private const string PrefabPath = "Prefabs/Common/Indicator";

		private static Indicator instance = null;

		/// <summary>
		/// 表示の上限秒数（0 なら Stop まで表示）
		/// </summary>
		private float timeLimit;
		private float elapsedTime;

		/// <summary>
		/// 表示する。表示中なら上限秒数を数え直す
		/// </summary>
		/// <param name="timeLimit">この秒数が過ぎたら自動で消す（0 なら消さない）</param>
		public static void Show(float timeLimit = 0f)
		{
			if (instance == null)
			{
				instance = ObnedorTools.CreateFromResourcePrefab<Indicator>(PrefabPath);
			}
			instance.timeLimit = timeLimit;
			instance.elapsedTime = 0f;
		}

		/// <summary>
		/// 消す
		/// </summary>
		public static void Stop()
		{
			if (instance != null)
			{
				Destroy(instance.gameObject);
				instance = null;
			}
		}

		private void Update()
		{
			// Negative limits behave like 0, so the indicator stays until Stop.
			if (timeLimit <= 0f)
			{
				return;
			}
			elapsedTime += Time.deltaTime;
			if (elapsedTime >= timeLimit)
			{
				Stop();
			}
		}
	}
}
