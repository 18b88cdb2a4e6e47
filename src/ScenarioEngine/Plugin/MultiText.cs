/*
 * Shows and hides independent text overlays keyed by id. A start token builds a new TextLayer at
 * the current text layer's depth, positions it and can fade it in. An end token, whose source
 * command contains "/", fades out or removes the layer for that id. During skip-to-save-page,
 * tokens only update skipItems, and OnSkipFinish then shows the surviving set at once. The layers
 * map is shared by Show and Hide.
 */
using System.Collections.Generic;
using UnityEngine;

namespace ScenarioEngine.Plugin
{
	/// <summary>
	/// id付きで複数置ける文章
	/// &lt;d=文章 id=0 p=x,y op=1 d=ミリ秒&gt; で表示(op=0以外はd[ms]でフェードイン)、&lt;/d=ミリ秒 id=0&gt; で消す
	/// x,yは画面の左上から(xがcなら中央揃え)
	/// </summary>
	public class MultiText : Plugin
	{
		private const string ID = "id";
		private const string POSITION = "p";
		private const string POSITION_CENTER = "c";
		private const string OPERATION = "op";
		private const string OPERATION_NONE = "0";
		private const string DURATION = "d";

		/// <summary>
		/// The entry is removed before its layer is destroyed, so reusing an id never reaches a
		/// layer that is fading out.
		/// </summary>
		private Dictionary<string, TextLayer> layers = new Dictionary<string, TextLayer>();
		/// <summary>
		/// Holds the last start options per id seen during skip; a matching end token deletes the
		/// entry, so only overlays still visible at the end of skip are restored.
		/// </summary>
		private Dictionary<string, Dictionary<string, string>> skipItems = new Dictionary<string, Dictionary<string, string>>();

		public MultiText(Actor actor) : base(actor)
		{
		}

		/// <summary>
		/// セーブページまでのスキップで流れているもの(履歴に入れない)
		/// </summary>
		public static bool IsSkip(Dictionary<string, string> option){
			return SaveData.isSkip || option.ContainsKey(Parser.OPTION_FORCE_SKIP_KEY);
		}

		/// <summary>
		/// 表示の方か(消す方は/付き)
		/// </summary>
		public static bool IsStart(Dictionary<string, string> option){
			// Requires the source command key; a token without it throws KeyNotFoundException.
			return !option[Parser.OPTION_SOURCE_COMMAND_KEY].Contains("/");
		}

		public override void Skip(Dictionary<string, string> option, Actor.SystemOption systemOption){
			string id = GetId(option);
			if (IsStart(option)) {
				skipItems[id] = option;
			} else {
				skipItems.Remove(id);
			}
		}

		public override void OnSkipFinish(){
			foreach (var item in skipItems) {
				// isFade is false, so restored overlays appear at full alpha immediately.
				Show(item.Value, false);
			}
			skipItems.Clear();
		}

		public override void Do(Dictionary<string, string> option, Actor.SystemOption systemOption){
			if (IsStart(option)) {
				// Fading happens only when not skipping to the save page.
				Show(option, !systemOption.isSkipToSavePage);
			} else {
				string time = option.ContainsKey(Parser.OPTION_DEFAULT_KEY) ? option[Parser.OPTION_DEFAULT_KEY] : string.Empty;
				// The value is in milliseconds: "</d=500 id=0>" hides over 0.5 s, and an absent or
				// unparsable value gives 0, which means immediate removal.
				Hide(GetId(option), ParseFloat(time, 0f) / 1000f);
			}
		}

		private void Show(Dictionary<string, string> option, bool isFade){
			string id = GetId(option);
			// Reusing an id first removes the old layer immediately.
			Hide(id, 0f);

			TextLayer layer = Layer.CreateLayer<TextLayer>("MultiText" + id);
			layer.Initialize(Setting.width, Setting.height);
			LayerManager.GetRootLayer().AddChild(layer);
			layer.depth = LayerManager.GetCurrentTextLayer<TextLayer>().depth;

			List<Character> characters = StateController.CreateCharacters(option[Parser.OPTION_DEFAULT_KEY]);
			if (option.ContainsKey(POSITION)) {
				string[] pos = option[POSITION].Split(',');
				// For centring, the text width is the sum of cell widths; e.g. a width of 1000 and
				// ten cells of 20 give x = (1000 - 200) / 2 = 400. y is negated so a larger p
				// value moves the text down from the top, and p needs both parts.
				float width = 0f;
				foreach (Character c in characters) {
					width += c.cellWidth;
				}
				float x = pos[0] == POSITION_CENTER ? (Setting.width - width) / 2f : ParseFloat(pos[0], 0f);
				layer.vec2 = new Vector2(x, -ParseFloat(pos[1], 0f));
			}
			layer.AppendLeft(characters);
			layers[id] = layer;

			if (isFade && option.ContainsKey(OPERATION) && option[OPERATION] != OPERATION_NONE) {
				// Converts milliseconds to seconds; a missing d gives a zero-length fade.
				float duration = option.ContainsKey(DURATION) ? ParseFloat(option[DURATION], 0f) / 1000f : 0f;
				layer.alpha = 0f;
				TweenAlpha tween = TweenAlpha.Begin(layer.gameObject, duration, 1f);
				tween.ignoreTimeScale = false;
			}
		}

		private void Hide(string id, float duration){
			TextLayer layer;
			if (!layers.TryGetValue(id, out layer)) {
				return;
			}
			layers.Remove(id);
			// The id entry is dropped even when the stored layer is already null.
			if (layer == null) {
				return;
			}
			if (duration <= 0f) {
				Remove(layer);
				return;
			}
			TweenAlpha tween = TweenAlpha.Begin(layer.gameObject, duration, 0f);
			tween.ignoreTimeScale = false;
			// The delay matches the tween length, and the null check skips removal if the layer is
			// already gone.
			Utility.Delay(duration, () => {
				if (layer != null) {
					Remove(layer);
				}
			});
		}

		private static void Remove(TextLayer layer){
			layer.Clear();
			Layer.Destroy(layer);
		}

		private static string GetId(Dictionary<string, string> option){
			return option.ContainsKey(ID) ? option[ID] : string.Empty;
		}
	}
}
