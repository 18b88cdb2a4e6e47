// Stand-in for NGUI (Tasharen's UI library for Unity): UITweener and TweenAlpha/TweenPosition/TweenScale.
// A tween runs once: after `delay` seconds it moves its value from `from` to `to` (or back) over `duration` seconds,
// a step of Time.deltaTime each frame, then turns itself off and runs onFinished.
using System.Collections.Generic;
using UnityEngine;

public abstract class UITweener : MonoBehaviour
{
	public enum Method { Linear, EaseIn, EaseOut }
	public enum Style { Once }

	public Method method = Method.Linear;
	public Style style = Style.Once;
	public AnimationCurve animationCurve = new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(1f, 1f));	// a straight line: no change
	public bool ignoreTimeScale = true;
	public float delay = 0f;
	public float duration = 1f;
	public List<EventDelegate> onFinished = new List<EventDelegate>();

	float position;		// 0 at `from`, 1 at `to`
	bool backwards;		// played in reverse: towards 0
	float waited;		// seconds of the delay gone by since the run began

	public float tweenFactor { get { return position; } set { position = Mathf.Clamp01(value); } }

	protected void Update()
	{
		if (waited < delay) { waited += Time.deltaTime; return; }
		float step = duration > 0f ? Time.deltaTime / duration : 1f;
		position = Mathf.Clamp01(position + (backwards ? -step : step));
		bool atEnd = position == (backwards ? 0f : 1f);
		Sample(position, atEnd);
		if (!atEnd) return;
		enabled = false;
		EventDelegate.Execute(onFinished);
	}

	// Puts the value where the given point of the run has it, eased by the method and the curve.
	public void Sample(float factor, bool isFinished)
	{
		float eased = Mathf.Clamp01(factor);
		if (method == Method.EaseIn) eased = eased * eased;
		else if (method == Method.EaseOut) eased = eased * (2f - eased);
		if (animationCurve != null) eased = animationCurve.Evaluate(eased);
		OnUpdate(eased, isFinished);
	}

	// Starts the run towards the end (or back towards the start), taking its first step at once.
	public void Play(bool forward) { backwards = !forward; enabled = true; Update(); }
	public void PlayForward() { Play(true); }
	public void PlayReverse() { Play(false); }

	// Back to the start of the run in the current direction; the delay begins anew.
	public void ResetToBeginning()
	{
		waited = 0f;
		position = backwards ? 1f : 0f;
		Sample(position, false);
	}

	protected abstract void OnUpdate(float factor, bool isFinished);

	// The object's tween of that type (added if it has none), set to run forward from the start over the duration.
	public static T Begin<T>(GameObject go, float duration) where T : UITweener
	{
		T tween = go.GetComponent<T>();
		if (tween == null) tween = go.AddComponent<T>();
		tween.duration = duration;
		tween.backwards = false;
		tween.waited = 0f;
		tween.position = 0f;
		tween.enabled = true;
		return tween;
	}

	// A tween begun with no duration is at its end at once and stays off.
	protected T EndIfInstant<T>() where T : UITweener
	{
		if (duration <= 0f) { Sample(1f, true); enabled = false; }
		return (T)this;
	}
}

// Fades the widget (or else the panel) on its object; on an object with neither, the first widget below it.
public class TweenAlpha : UITweener
{
	public float from = 1f;
	public float to = 1f;

	float value
	{
		get
		{
			UIWidget widget;
			UIPanel panel;
			Faded(out widget, out panel);
			if (panel != null) return panel.alpha;
			return widget != null ? widget.alpha : 1f;
		}
		set
		{
			UIWidget widget;
			UIPanel panel;
			Faded(out widget, out panel);
			if (panel != null) panel.alpha = value;
			else if (widget != null) widget.alpha = value;
		}
	}

	// The object's widget, else its panel, else the first widget below it.
	void Faded(out UIWidget widget, out UIPanel panel)
	{
		widget = GetComponent<UIWidget>();
		panel = widget == null ? GetComponent<UIPanel>() : null;
		if (widget == null && panel == null) widget = GetComponentInChildren<UIWidget>();
	}

	protected override void OnUpdate(float factor, bool isFinished) { value = Mathf.Lerp(from, to, factor); }

	public static TweenAlpha Begin(GameObject go, float duration, float alpha)
	{
		TweenAlpha tween = Begin<TweenAlpha>(go, duration);
		tween.from = tween.value;
		tween.to = alpha;
		return tween.EndIfInstant<TweenAlpha>();
	}
}

public class TweenPosition : UITweener
{
	public Vector3 from;
	public Vector3 to;

	protected override void OnUpdate(float factor, bool isFinished) { transform.localPosition = from + (to - from) * factor; }

	public static TweenPosition Begin(GameObject go, float duration, Vector3 pos)
	{
		TweenPosition tween = Begin<TweenPosition>(go, duration);
		tween.from = tween.transform.localPosition;
		tween.to = pos;
		return tween.EndIfInstant<TweenPosition>();
	}
}

public class TweenScale : UITweener
{
	public Vector3 from = Vector3.one;
	public Vector3 to = Vector3.one;

	protected override void OnUpdate(float factor, bool isFinished) { transform.localScale = from + (to - from) * factor; }

	public static TweenScale Begin(GameObject go, float duration, Vector3 scale)
	{
		TweenScale tween = Begin<TweenScale>(go, duration);
		tween.from = tween.transform.localScale;
		tween.to = scale;
		return tween.EndIfInstant<TweenScale>();
	}
}
