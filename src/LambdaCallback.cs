/*
 * Wraps an Action in a component so a GameObject can expose it as a method to call. Exec runs the
 * action and, if asked to, removes the component.
 */
using System;
using UnityEngine;

/// <summary>
/// ラムダ式をGameObjectに付けて、EventDelegateなどから呼べるようにする
/// </summary>
public class LambdaCallback : MonoBehaviour
{
	private Action action;
	private bool isDestroyOnExec;

	/// <param name="target">付けるGameObject(消えると一緒に消える)</param>
	/// <param name="action">実行する処理</param>
	/// <param name="isDestroyOnExec">一度実行したら外すかどうか</param>
	public static LambdaCallback Create(GameObject target, Action action, bool isDestroyOnExec = false)
	{
		var callback = target.AddComponent<LambdaCallback>();
		callback.action = action;
		callback.isDestroyOnExec = isDestroyOnExec;
		return callback;
	}

	public void Exec()
	{
		if (action != null) {
			action();
		}
		// Clearing the action first means that a second Exec before Unity's deferred Destroy runs
		// nothing.
		if (isDestroyOnExec) {
			action = null;
			Destroy(this);
		}
	}
}
