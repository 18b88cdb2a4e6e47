/*
 * Carries a target scene and parameters across a scene change. StartSceneChange replaces the
 * static parameter table and creates a SceneLoader object. Its Start coroutine keeps the object
 * across the load, loads the scene, waits a frame, runs the fade-in and then destroys itself.
 * GetParams reads values typed by the caller.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// シーンの読み込み
/// </summary>
public class SceneLoader : MonoBehaviour
{
	/// <summary>
	/// 読み込み方法
	/// </summary>
	public enum LoadType
	{
		Change,		// 今のシーンを破棄して切り替える
	}

	/// <summary>
	/// 次のシーンへ渡すパラメータ
	/// </summary>
	private static Dictionary<Define.SCENE_PARAMS, object> sceneParams = new Dictionary<Define.SCENE_PARAMS, object>();

	private string nextScene;

	/// <summary>
	/// パラメータを渡してシーンを切り替える
	/// </summary>
	public static void StartSceneChange(string next_scene, LoadType type, Dictionary<Define.SCENE_PARAMS, object> scene_params)
	{
		// null is replaced by an empty table, so GetParams needs no null check; the previous
		// parameters are always discarded.
		sceneParams = scene_params ?? new Dictionary<Define.SCENE_PARAMS, object>();
		Create(next_scene, type);
	}

	/// <summary>
	/// 読み込み用のオブジェクトを作り、次のフレームでシーンを切り替えてフェードインする
	/// </summary>
	public static void Create(string next_scene, LoadType type)
	{
		var loader = new GameObject("SceneLoader").AddComponent<SceneLoader>();
		loader.nextScene = next_scene;
	}

	/// <summary>
	/// 前のシーンから渡されたパラメータを取得する（無ければ既定値）
	/// </summary>
	public static T GetParams<T>(Define.SCENE_PARAMS key)
	{
		object value;
		// A missing key or a value of the wrong type gives default(T), such as 0 or null.
		if (sceneParams.TryGetValue(key, out value) && value is T)
		{
			return (T)value;
		}
		return default(T);
	}

	private IEnumerator Start()
	{
		// The object must survive LoadLevel so the fade coroutine can finish.
		DontDestroyOnLoad(gameObject);
		Application.LoadLevel(nextScene);
		yield return null;
		yield return StartCoroutine(FadeManager.FadeIn());
		Destroy(gameObject);
	}
}
