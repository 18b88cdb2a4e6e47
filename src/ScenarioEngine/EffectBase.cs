using UnityEngine;

namespace ScenarioEngine
{
	/// <summary>
	/// 画面効果の基底
	/// </summary>
	public class EffectBase : MonoBehaviour
	{
		protected Actor actor;
		/// <summary>
		/// Subclasses set this in Initialize. FrameToTime divides by it, so 30 frames at 60 fps is
		/// 0.5 s.
		/// </summary>
		protected int fps;
		/// <summary>
		/// 終了時に一緒に消すオブジェクト
		/// </summary>
		private GameObject[] destroyObjects;

		/// <summary>
		/// 終了時に一緒に消すオブジェクトを登録
		/// </summary>
		public void RegistDestroyObjects(GameObject[] objects)
		{
			destroyObjects = objects;
		}

		/// <summary>
		/// 画面効果終了
		/// </summary>
		public virtual void Finish()
		{
			// 消えるまでのこのフレームのUpdateで動かさない
			enabled = false;
			if (destroyObjects != null)
			{
				foreach (GameObject obj in destroyObjects)
				{
					// Registered objects are destroyed together with the effect.
					Destroy(obj);
				}
			}
			Destroy(gameObject);
		}

		/// <summary>
		/// フレーム数を秒に換算
		/// </summary>
		protected float FrameToTime(int frame)
		{
			return (float)frame / fps;
		}
	}
}
