using UnityEngine;

/// <summary>
/// シーン管理クラスの基底
/// </summary>
/// <remarks>
/// Awake は派生クラス(AliceSceneBase)が使うため、初期化の通知は OnEnable の初回で行う
/// </remarks>
public class SceneManagerBase : MonoBehaviour
{
	private bool isAwaked = false;

	private void OnEnable()
	{
		//ログを監視する
		Application.logMessageReceived += OnLogCallback;

		// OnEnable runs on every enable, so this flag limits OnAwake to the first one.
		if (!isAwaked)
		{
			isAwaked = true;
			OnAwake();
		}
	}

	private void OnDisable()
	{
		// This pairs with the subscription in OnEnable, so repeated enable and disable never adds
		// the handler twice.
		Application.logMessageReceived -= OnLogCallback;
	}

	/// <summary>
	/// 初期化
	/// </summary>
	protected virtual void OnAwake()
	{
	}

	/// <summary>
	/// ログ出力時の処理
	/// </summary>
	protected virtual void OnLogCallback(string condition, string stackTrace, LogType type)
	{
	}
}
