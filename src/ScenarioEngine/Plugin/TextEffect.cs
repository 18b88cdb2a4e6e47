/*
 * Sets text effects through def. "0" turns on shaking with the "op" width. "1" fades out all
 * visible characters. "2" fades them out while a duplicate drifts away. "3" flags a per-character
 * fade. "4" turns on an outline colour. A command without def clears the shake, per-character fade
 * and outline flags held in StateController, but it does not undo fades that have already run.
 * Skip behaves exactly like Do, and the fade effects do nothing while skipping to a save page or
 * under forced text skip.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Obnedor.UniLib;

namespace ScenarioEngine.Plugin {
	//<cs command="TextEffect" def="0" op="文字が揺れるエフェクトを開始" page_=""/> テキスト効果
	//<cs command="TextEffect" def="1" op="0秒、0.5秒、1秒でフェードアウトの開始" page_=""/> 文字順次エフェクト

	
	/// <summary>
	/// Text Effect
	/// </summary>
	public class TextEffect : Plugin {
		public TextEffect(Actor actor) : base(actor) {
		}
		
		#region Skip
		public override void Skip(Dictionary<string, string> option, Actor.SystemOption systemOption) {
			Do(option, systemOption);
		}
		#endregion
		
		public override void Do(Dictionary<string, string> option, Actor.SystemOption systemOption) {
			if (option.ContainsKey("def")) {
				string def = option["def"];

				if(def=="0")
				{
					StartShake (option, systemOption);
				}
				else if(def=="1")
				{
					StartFade (option, systemOption);
				}
				else if(def=="2")
				{
					StartFearFadeAll(option, systemOption);
				}
				else if(def=="3")
				{
					StartFearFadeCharacter(option, systemOption);
				}
				else if(def=="4")
				{
					StartOutline(option, systemOption);
				}
			}else{
				FinishEffect();
			}
			
		}
		#region Private Method
		private void StartShake(Dictionary<string, string> option, Actor.SystemOption systemOption) {
			StateController.textShakeWidth = System.Convert.ToInt32(option["op"]);
			StateController.istextShake = true;
		}

		private void StartFade(Dictionary<string, string> option, Actor.SystemOption systemOption) {
			if (systemOption.isSkipToSavePage) return;
			if (actor.isForceTextSkip) return;
			
			float[] times = new float[] { 0.2f, 0.5f, 1.0f };
			// The index is fixed at 2, so the fade always lasts 1.0 second whatever "op" says.
			int op = 2;
			float duration = times[op];
			
			var layer = LayerManager.GetCurrentTextLayer<TextLayer>();
			Utility.Delay(() => {
				foreach (Transform child in layer.transform) {
					if (child.gameObject.activeSelf == false) continue;
					// Children whose names contain "_FearFadeChild" are left unfaded.
					if (child.gameObject.name.LastIndexOf("_FearFadeChild") >= 0) continue;
					
					var go = child.gameObject;
					
					var tweenAlpha = UITweener.Begin<TweenAlpha>(go, duration);
					tweenAlpha.from = 1f;
					tweenAlpha.to = 0f;
					tweenAlpha.ignoreTimeScale = false;
				}
				
				// Analysis pauses for the length of the fade.
				actor.StopAnalyze();
				Utility.Delay(duration, () => {
					actor.StartAnalyze();
				});
			});
		}
		private void StartFearFadeCharacter(Dictionary<string, string> option, Actor.SystemOption systemOption) {
			if (systemOption.isSkipToSavePage) return;
			if (actor.isForceTextSkip) return;
			
			StateController.istextFearfade = true;
		}
		private void StartFearFadeAll(Dictionary<string, string> option, Actor.SystemOption systemOption) {
			if (systemOption.isSkipToSavePage) return;
			if (actor.isForceTextSkip) return;

			float[] times = new float[] { 0.5f, 1.0f, 2.0f };
			// "op" indexes the times array, so 0, 1 and 2 give 0.5, 1 and 2 seconds. For example,
			// "1" gives 1.0 second.
			int op = System.Convert.ToInt32(option["op"]);
			float duration = times[op];
			
			var layer = LayerManager.GetCurrentTextLayer<TextLayer>();
			
			// The children are collected first because the loop below adds clones to the same
			// parent.
			var children = new List<GameObject>();
			foreach (Transform child in layer.transform) {
				if (child.gameObject.activeSelf == false) continue;
				children.Add(child.gameObject);
			}
			
			foreach (var child in children) {
				GameObject go = null;

				// Each clone drifts 15 down while fading and is destroyed after the duration. The
				// original drifts 10 up and fades to alpha 0, but it stays in the layer.
				go = GameObject.Instantiate<GameObject>(child);
				go.transform.parent = layer.transform;
				go.transform.localPosition = child.transform.localPosition;
				go.transform.localScale = child.transform.localScale;
				
				var tweenPositionGo = UITweener.Begin<TweenPosition>(go, duration);
				tweenPositionGo.from = go.transform.localPosition;
				tweenPositionGo.to = new Vector3(go.transform.localPosition.x, go.transform.localPosition.y - 15f, go.transform.localPosition.z);
				tweenPositionGo.ignoreTimeScale = false;
				
				var tweenAlphaGo = UITweener.Begin<TweenAlpha>(go, duration);
				tweenAlphaGo.from = 1.0f;
				tweenAlphaGo.to = 0.0f;
				tweenAlphaGo.ignoreTimeScale = false;
				
				var tweenPositionChild = UITweener.Begin<TweenPosition>(child, duration);
				tweenPositionChild.from = child.transform.localPosition;
				tweenPositionChild.to = new Vector3(child.transform.localPosition.x, child.transform.localPosition.y + 10f, child.transform.localPosition.z);
				tweenPositionChild.ignoreTimeScale = false;
				
				var tweenAlphaChild = UITweener.Begin<TweenAlpha>(child, duration);
				tweenAlphaChild.from = 1f;
				tweenAlphaChild.to = 0f;
				tweenAlphaChild.ignoreTimeScale = false;
				
				GameObject.Destroy(go, duration);
			}

			actor.StopAnalyze();
			Utility.Delay(duration, () => {
				actor.StartAnalyze();
			});
		}
		private void StartOutline(Dictionary<string, string> option, Actor.SystemOption systemOption) {
			int op = System.Convert.ToInt32(option["op"]);
			
			// Option 0 gives a black outline, 1 gives white, and any other value falls back to
			// black.
			switch (op)
			{
				case 0:
					StateController.textOutlineColor = Color.black;
					break;
				case 1:
					StateController.textOutlineColor = Color.white;
					break;
				default:
					StateController.textOutlineColor = Color.black;
					break;
			}
			StateController.istextOutline = true;
		}
		
		private void FinishEffect() {
			StateController.istextShake = false;
			StateController.istextFearfade = false;
			StateController.istextOutline = false;
		}
		
		
		
		#endregion
	}		
}
