/*
 * Animates a window open by scaling it from near zero to full size over 0.2 seconds, and closed by
 * shrinking it back. Afterwards it raises onOpenFinish or onCloseFinish with the window's
 * GameObject.
 */
using System;
using UnityEngine;

/// <summary>
/// ウィンドウの開閉演出
/// </summary>
public class UIWindow : MonoBehaviour
{
	private const float Duration = 0.2f;

	/// <summary>
	/// 閉じた時の大きさ
	/// </summary>
	private static readonly Vector3 closedScale = new Vector3(0.01f, 0.01f, 1f);

	/// <summary>
	/// 開き終わった
	/// </summary>
	public event Action<GameObject> onOpenFinish;

	/// <summary>
	/// 閉じ終わった
	/// </summary>
	public event Action<GameObject> onCloseFinish;

	/// <summary>
	/// 開く
	/// </summary>
	public void Open()
	{
		// The window is reset to the closed scale so every open grows from small.
		transform.localScale = closedScale;
		var tween = TweenScale.Begin(gameObject, Duration, Vector3.one);
		// Set clears the tween's earlier finish callbacks, so only this event fires.
		EventDelegate.Set(
			tween.onFinished,
			LambdaCallback.Create(gameObject, () => {
				if (onOpenFinish != null)
				{
					onOpenFinish(gameObject);
				}
			}, true).Exec);
	}

	/// <summary>
	/// 閉じる
	/// </summary>
	public void Close()
	{
		// There is no reset here, so closing shrinks from whatever the current scale is.
		var tween = TweenScale.Begin(gameObject, Duration, closedScale);
		EventDelegate.Set(
			tween.onFinished,
			LambdaCallback.Create(gameObject, () => {
				if (onCloseFinish != null)
				{
					onCloseFinish(gameObject);
				}
			}, true).Exec);
	}
}
