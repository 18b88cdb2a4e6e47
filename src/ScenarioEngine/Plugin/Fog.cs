/*
 * Fades a full-screen fog overlay to a target opacity, tints it while it is fully transparent, and
 * makes the actor wait for the fade. The fog widget is found once and cached in target. Skip
 * forces a zero duration.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Globalization;

namespace ScenarioEngine.Plugin
{
	public class Fog : Plugin
	{
		/// <summary>
		/// Keyed by layer name. A null entry records that the layer was missing, so later calls
		/// return early without searching again.
		/// </summary>
		private Dictionary<string, UITexture> target;
		
		public Fog(Actor actor) : base(actor)
		{
		}

		public override void Skip(Dictionary<string, string> option, Actor.SystemOption systemOption){
			option["t"] = "0";

			Set(option, systemOption);
		}

		public override void OnSkipFinish(){
		}

		public override void Do(Dictionary<string, string> option, Actor.SystemOption systemOption)
		{
			Set(option, systemOption);
		}

		protected void Set(Dictionary<string, string> option, Actor.SystemOption systemOption){
			if (target == null) {
				target = new Dictionary<string, UITexture> ();
			}

			string fogName = "Fog";
			// def is a percentage, e.g. 50 fades to alpha 0.5. time is in milliseconds and
			// defaults to 2000.
			int opacity = 0;
			string color = string.Empty;
			int time = 2000;
			if (option.ContainsKey ("def")) {
				opacity = Obnedor.UniLib.ObnedorTools.ToInt (option ["def"], 0);
			}
			if (option.ContainsKey ("t")) {
				time = Obnedor.UniLib.ObnedorTools.ToInt (option ["t"], 0);
			}
			if (option.ContainsKey ("c")) {
				color = option ["c"];
			}

			if (systemOption.isSkipToSavePage) {
				time = 0;
			}

			if (!target.ContainsKey (fogName)) {
				GameObject fogObj = LayerManager.GetLayer<Layer> (fogName)?.gameObject;
				if (fogObj == null) {
					target [fogName] = null;
				} else {
					// The first child's UITexture becomes a white, screen-sized texture with alpha
					// 0, so its color alone decides the tint.
					target [fogName] = fogObj.transform.GetChild (0).GetComponent<UITexture> ();
					target[fogName].mainTexture = Utility.LoadWhiteTexture();
					target[fogName].width = Setting.width;
					target[fogName].height = Setting.height;
					target[fogName].alpha = 0.0f;
				}
			}
			UITexture fog = target [fogName];

			if (fog == null) {
				return;
			}

			// The parent's existing TweenAlpha is reused if present. The fade drives the parent
			// object, not the texture itself.
			TweenAlpha tween = fog.transform.parent.gameObject.GetComponent<TweenAlpha> ();
			if (tween == null) {
				tween = fog.transform.parent.gameObject.AddComponent<TweenAlpha> ();
			}
			tween.ignoreTimeScale = false;

			// The color is applied only while the texture's alpha reads 0; otherwise the c option
			// is ignored.
			if (fog.alpha == 0) {
				//色情報が#付き6桁16進数のとき
				if (Regex.IsMatch (color, "^#[0-9a-fA-F]{6}")) {
					// Only the first seven characters are read, e.g. "#FF8000" gives r 1, g
					// 128/255 (about 0.50) and b 0.
					float r = (float)int.Parse (color.Substring (1, 2), NumberStyles.HexNumber) / (float)255;
					float g = (float)int.Parse (color.Substring (3, 2), NumberStyles.HexNumber) / (float)255;
					float b = (float)int.Parse (color.Substring (5, 2), NumberStyles.HexNumber) / (float)255;
					fog.color = new Color (r, g, b, fog.alpha);
				} else if (Setting.color.ContainsKey (color)) {
					fog.color = new Color (Setting.color [color].r, Setting.color [color].g, Setting.color [color].b, fog.alpha);
				} else {
					// Unknown names and an empty c fall back to black.
					fog.color = new Color (0f, 0f, 0f, fog.alpha);
				}
			}
			
			float timeSec = ((float)time) / 1000.0f;
			TweenAlpha view = TweenAlpha.Begin (fog.transform.parent.gameObject, timeSec, opacity / 100.0f);
			view.ignoreTimeScale = false;
			// With time 0 (from Skip or skip-to-save-page), both the tween and the wait are given
			// zero length.
			actor.StartWaitLoop(timeSec);
		}
	}
}
