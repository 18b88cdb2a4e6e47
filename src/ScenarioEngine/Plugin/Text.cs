/*
 * Appends the def text to the current text layer, with optional colour, background and underline
 * overrides given as comma strings. Do reveals the text gradually: it pauses analysis, appends
 * characters at the stored interval, and resumes analysis in the completion callback. A tap during
 * that time switches the text to skip mode. While skipping, Skip queues the text in SkipHelper,
 * and OnSkipFinish appends all of it at once with the stored colours.
 */
using System;
using System.Collections.Generic;

namespace ScenarioEngine.Plugin {
	public class Text : Plugin {
		public Text(Actor actor) : base(actor) {}

		public const string BACKGROUND = "background";
		public const string COLOR = "color";
		public const string UNDERLINE = "underline";

		public override void Skip(Dictionary<string, string> option, Actor.SystemOption systemOption) {
			TextLayer textLayer = LayerManager.GetCurrentTextLayer<TextLayer>();
			string text = option["def"];
			
			// Without overrides, skipped text uses the current text colour and the Character
			// default background and underline.
			UnityEngine.Color color = StateController.textColor;
			UnityEngine.Color background = Character.DEFAULT_BACKGROUND;
			UnityEngine.Color underline = Character.DEFAULT_UNDERLINE;
			
			if (option.ContainsKey(COLOR)) color = Utility.CreateColorFromCammaString(option[COLOR]);
			if (option.ContainsKey(BACKGROUND)) background = Utility.CreateColorFromCammaString(option[BACKGROUND]);
			if (option.ContainsKey(UNDERLINE)) underline = Utility.CreateColorFromCammaString(option[UNDERLINE]);
			
			SkipHelper.AddText(textLayer, text, color, background, underline);
		}
		
		public override void OnSkipFinish() {
			var dic = SkipHelper.AllText();
			foreach (var item in dic)
			{
				// Layers with no queued text are passed over.
				if (item.Value.Count == 0) continue;
				
				var textLayer = item.Key;
				foreach (var element in item.Value)
				{
					var characters = StateController.CreateCharacters(element.text, element.color);
					foreach (var character in characters)
					{
						character.background = element.background;
						character.underline = element.underline;
					}
					textLayer.AppendLeft(characters);
				}
			}
		}
		
		public override void Do(Dictionary<string, string> option, Actor.SystemOption systemOption) {
			// When skipping to a save page, Do adds nothing.
			if (systemOption.isSkipToSavePage) return;
			
			ContinuousTextLayer textLayer = LayerManager.GetCurrentTextLayer<ContinuousTextLayer>();
			string text = option["def"];
			
			List<Character> characters = StateController.CreateCharacters(text);
			
			if (option.ContainsKey(BACKGROUND)) {
				UnityEngine.Color color = Utility.CreateColorFromCammaString(option[BACKGROUND]);
				foreach (Character item in characters) {
					item.background = color;
				}
			}
			
			if (option.ContainsKey(COLOR)) {
				UnityEngine.Color color = Utility.CreateColorFromCammaString(option[COLOR]);
				foreach (Character item in characters) {
					item.color = color;
				}
			}
			
			if (option.ContainsKey(UNDERLINE)) {
				UnityEngine.Color color = Utility.CreateColorFromCammaString(option[UNDERLINE]);
				foreach (Character item in characters) {
					item.underline = color;
				}
			}
			
			Action touchListener = null;
			// Once isTextSkip is set, later text is also shown in skip mode. Nothing in this
			// plugin resets that flag.
			if (StateController.isTextSkip) {
				textLayer.isSkip = true;
			}else {
				// The listener is kept in a variable so the completion callback can unregister the
				// exact delegate it registered. When skip mode was already on, null is
				// unregistered instead.
				touchListener = () => {
					StateController.isTextSkip = true;
					textLayer.isSkip = true;
				};
				Flicker.Register(Flicker.Direction.NoMove, touchListener);
			}
			
			actor.StopAnalyze();
			// Analysis resumes only after the last character has been appended.
			textLayer.AppendLeftContinuously(characters, StateController.interval, () => {
				Flicker.Unregister(Flicker.Direction.NoMove, touchListener);

				actor.StartAnalyze();
			});
		}
	}
}
