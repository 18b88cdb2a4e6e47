/*
 * Loads one ScriptableObject asset of type T from Resources, named after T's class, and caches it
 * statically; when the asset is missing, it logs and caches an empty instance instead.
 */
using UnityEngine;

namespace Obnedor.UniLib
{
	/// <summary>
	/// Resourcesに置いたアセット（クラス名と同じ名前）を1つだけ読み込むScriptableObjectの基底
	/// </summary>
	public class ScriptableSingletonBase<T> : ScriptableObject where T : ScriptableObject
	{
		private static T instance;

		/// <summary>
		/// インスタンスを取得する。アセットがなければ空のインスタンスを作成する
		/// </summary>
		public static T GetInstance()
		{
			if(instance == null)
			{
				instance = Resources.Load<T>(typeof(T).Name);
				if(instance == null)
				{
					Debug.Log(typeof(T).Name + " Not Found");
					instance = ScriptableObject.CreateInstance<T>();
				}
			}
			return instance;
		}
	}
}
