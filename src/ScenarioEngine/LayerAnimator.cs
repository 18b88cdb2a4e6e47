/*
 * Animates a layer's position and alpha through NGUI TweenPosition and TweenAlpha components. Each
 * tween is fetched on first use and set up disabled, holding the current value. Move and Fade snap
 * to the start value, restart the tween from the beginning and, when a callback is given, install
 * it as the finish handler through a LambdaCallback tied to this GameObject. The shorter overloads
 * start from the current position or alpha.
 */
using UnityEngine;
using System;


namespace ScenarioEngine
{
	public class LayerAnimator : BaseComponent
	{
		protected TweenPosition _tp;

		public TweenPosition tp
		{
			get
			{
				// On first access the tween is parked at the current position and disabled, so
				// fetching it does not start any movement.
				if (this._tp == null) {
					this._tp = this.getComponent<TweenPosition>();
					this._tp.ignoreTimeScale = false;
					this._tp.from = this.vec3;
					this._tp.to = this.vec3;
					this._tp.enabled = false;
				}
				return this._tp;
			}
		}

		protected UIWidget _widget;
		
		public UIWidget widget
		{
			get
			{
				if (this._widget == null) {
					this._widget = this.getComponent<UIWidget>();
				}
				return this._widget;
			}
		}

		public float alpha
		{
			get
			{
				return this.widget.alpha;
			}
			set
			{
				this.widget.alpha = value;
			}
		}

		protected TweenAlpha _ta;

		public TweenAlpha ta
		{
			get
			{
				if (this._ta == null) {
					this._ta = this.getComponent<TweenAlpha>();
					this._ta.ignoreTimeScale = false;
					// from and to both equal the current alpha, so enabling the tween alone
					// changes nothing.
					this._ta.from = this._ta.to = this.widget.alpha;
					this._ta.enabled = false;
				}
				return this._ta;
			}
		}

		public void Move(UnityEngine.Vector2 from, UnityEngine.Vector2 to, float duration, float delay, AnimationCurve curve, Action callback)
		{
			// Snaps to from before playing, so a delayed tween does not show the old position
			// while it waits.
			this.vec2 = from;
			this.tp.from = from;
			this.tp.to = to;
			this.tp.duration = duration;
			this.tp.delay = delay;
			this.tp.animationCurve = curve;
			this.tp.ResetToBeginning();
			this.tp.PlayForward();
			if (callback != null) {
				// EventDelegate.Set replaces the tween's existing finish handlers. When callback
				// is null, onFinished stays as it was.
				EventDelegate.Set(this.tp.onFinished, new EventDelegate.Callback(LambdaCallback.Create(this.gameObject, callback, true).Exec));
			}
		}

		public void Move(UnityEngine.Vector2 to, float duration, float delay, AnimationCurve curve, Action callback)
		{
			this.Move(this.vec2, to, duration, delay, curve, callback);
		}

		public void Fade(float from, float to, float duration, float delay, AnimationCurve curve, Action callback)
		{
			this.alpha = from;
			this.ta.from = from;
			this.ta.to = to;
			this.ta.duration = duration;
			this.ta.delay = delay;
			this.ta.animationCurve = curve;
			this.ta.ResetToBeginning();
			this.ta.PlayForward();
			if (callback != null) {
				EventDelegate.Set(this.ta.onFinished, new EventDelegate.Callback(LambdaCallback.Create(this.gameObject, callback, true).Exec));
			}
		}

		public void Fade(float to, float duration, float delay, AnimationCurve curve, Action callback)
		{
			this.Fade(this.alpha, to, duration, delay, curve, callback);
		}
	}
}
