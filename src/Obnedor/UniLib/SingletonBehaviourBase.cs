/*
 * Returns a cached component of type T, reusing one found in the scene or adding T to a new
 * GameObject that survives scene loads.
 */
using UnityEngine;

namespace Obnedor.UniLib
{
	/// <summary>
	/// シーンをまたいで1つだけ存在するMonoBehaviourの基底
	/// </summary>
	public class SingletonBehaviourBase<T> : MonoBehaviour where T : MonoBehaviour
	{
		private static T instance;

		/// <summary>
		/// インスタンスを取得する。なければGameObjectを作成して追加する
		/// </summary>
		public static T GetInstance()
		{
			if(instance == null)
			{
				instance = FindObjectOfType<T>();
				if(instance == null)
				{
					GameObject obj = new GameObject(typeof(T).Name);
					DontDestroyOnLoad(obj);
					instance = obj.AddComponent<T>();
				}
			}
			return instance;
		}
	}
}
