/*
 * Starts a fade-out transition. Both fade layers are emptied, then one FadeOut_opN component on a
 * new child layer of the fade-out layer is configured from the tag options. Skip calls Do, so the
 * transition is also set up during skipping. The effect's depth is either the fade-out layer's own
 * or just above the cached "Name" layer.
 */
using UnityEngine;
using System.Collections.Generic;

namespace ScenarioEngine.Plugin
{
	public class FadeOut : Plugin {
		private Layer parent_in;
		private Layer parent_out;
		private Layer theShallow;

		public FadeOut (Actor actor) : base (actor){
		}

		public override void Skip(Dictionary<string, string> option, Actor.SystemOption systemOption){
			Do (option, systemOption);
		}

		public override void Do(Dictionary<string, string> option, Actor.SystemOption systemOption)
		{
			string setting = string.Empty;

			//レイヤ取得
			if (option.ContainsKey ("l")) {
				// The optional l suffix selects a numbered pair, e.g. l="1" uses "FadeIn1" and
				// "FadeOut1".
				parent_in = LayerManager.GetLayer<Layer>("FadeIn" + option["l"]);
				parent_out = LayerManager.GetLayer<Layer>("FadeOut" + option["l"]);
			} else {
				parent_in = LayerManager.GetLayer<Layer>("FadeIn");
				parent_out = LayerManager.GetLayer<Layer>("FadeOut");
			}
			if( theShallow == null ){
				// Looked up on the first call only and reused by every later call on this
				// instance.
				theShallow = LayerManager.GetLayer<Layer>("Name");
			}

			// Create FadeOut Action for Layer
			int op = System.Convert.ToInt32(option["op"]);
			// 0=浅 1以降は深い
			int m = System.Convert.ToInt32(option["m"]);
			int c = System.Convert.ToInt32(option["c"]);
			// Like op and m, c and s are required; a missing key throws from the indexer before
			// any layer is touched.
			int s = System.Convert.ToInt32(option["s"]);

			int d ;

			//表示順を浅い層にする
			if(m==0){
				d = parent_out.depth;
			}
			//表示順を深い層にする
			else{
				// Any m other than 0, including a negative one, puts the effect 10 above the Name
				// layer.
				d = theShallow.depth + 10;
			}

			// Both layers are emptied before the new effect is added, so any earlier fade-in or
			// fade-out is removed even when op yields no effect.
			parent_in.RemoveAllChildren();
			parent_out.RemoveAllChildren();

			// op 8 maps to the op5 style. op 7 and values outside 0..8 leave setting empty, so no
			// effect layer is made.
			switch (op) {
				case 0:
					setting = "FadeOut_" + "op0";
					break;
				case 1:
					setting = "FadeOut_" + "op1";
					break;
				case 2:
					setting = "FadeOut_" + "op2";
					break;
				case 3:
					setting = "FadeOut_" + "op3";
					break;
				case 4:
					setting = "FadeOut_" + "op4";
					break;
				case 5:
					setting = "FadeOut_" + "op5";
					break;
				case 6:
					setting = "FadeOut_" + "op6";
					break;
				case 7:
					setting = string.Empty;// ノーエフェクト op=7 はエフェクトなしを表すが、Bug対応はしない
					break;
				case 8:
					setting = "FadeOut_" + "op5";
					break;
			}
			//ノーエフェクトでなければエフェクトをかける
			if ( setting.Length > 0 ){
				FadeOutBase script = null;
				Layer layer = Layer.CreateLayer<Layer>();
				switch (op) {
					case 0:
						script = layer.gameObject.AddComponent<FadeOut_op0>();
						break;
					case 1:
						script = layer.gameObject.AddComponent<FadeOut_op1>();
						break;
					case 2:
						script = layer.gameObject.AddComponent<FadeOut_op2>();
						break;
					case 3:
						script = layer.gameObject.AddComponent<FadeOut_op3>();
						break;
					case 4:
						script = layer.gameObject.AddComponent<FadeOut_op4>();
						break;
					case 5:
						script = layer.gameObject.AddComponent<FadeOut_op5>();
						break;
					case 6:
						script = layer.gameObject.AddComponent<FadeOut_op6>();
						break;
					case 8:
						script = layer.gameObject.AddComponent<FadeOut_op5>();
						break;
				}
				// Unlike FadeIn, the effect is parented to the fade-out layer.
				parent_out.AddChild (layer);
				ScriptsParameter.Col col = changeColnum (c);

				// InitParam receives the actor, the screen size and the skip-to-save-page flag
				// before depth, color and speed are set.
				script.InitParam(actor, Setting.width, Setting.height,systemOption.isSkipToSavePage);
				script.SetDepth (d);
				script.SetColor (col);
				script.SetSpeed (s);
			}
		}

		/// <summary>
		/// Uses the same mapping as FadeIn: 0..4 select white, black, red, blue and yellow, and
		/// anything else gives Col.non.
		/// </summary>
		private ScriptsParameter.Col changeColnum( int col){
			switch (col) {
				case 0 : return ScriptsParameter.Col.white;
				case 1 : return ScriptsParameter.Col.black;
				case 2 : return ScriptsParameter.Col.red;
				case 3 : return ScriptsParameter.Col.blue;
				case 4 : return ScriptsParameter.Col.yellow;
				default:return ScriptsParameter.Col.non;
			}
		}
	}
}
