/*
 * Starts a fade-in transition. It clears the fade-in layer, attaches one FadeIn_opN effect
 * component to a fresh child layer, and configures it from the tag options. The paired fade-out
 * layer is emptied at the end. Skip runs the same path as Do, so the transition is also set up
 * while skipping. The "Name" layer is looked up once and cached for deep placement.
 */
using UnityEngine;
using System.Collections.Generic;

namespace ScenarioEngine.Plugin
{
	public class FadeIn : Plugin
	{
		private Layer parent_in;
		private Layer parent_out;
		private Layer theShallow;

		public FadeIn (Actor actor) : base (actor){
		}

		public override void Skip(Dictionary<string, string> option, Actor.SystemOption systemOption){
			Do (option, systemOption);
		}

		public override void Do(Dictionary<string, string> option, Actor.SystemOption systemOption){
			string setting = string.Empty;

			//レイヤ取得
			if (option.ContainsKey ("l")) {
				// With l="2", the layers "FadeIn2" and "FadeOut2" are used, so several fade pairs
				// can coexist.
				parent_in = LayerManager.GetLayer<Layer>("FadeIn" + option["l"]);
				parent_out = LayerManager.GetLayer<Layer>("FadeOut" + option["l"]);
			} else {
				parent_in = LayerManager.GetLayer<Layer>("FadeIn");
				parent_out = LayerManager.GetLayer<Layer>("FadeOut");
			}
			if( theShallow == null ){
				theShallow = LayerManager.GetLayer<Layer>("Name");
			}

			// Create FadeIn Action for Layer
			int op = System.Convert.ToInt32(option["op"]);
			// 0=浅 1以降は深い
			int m = System.Convert.ToInt32(option["m"]);
			// c and s, like op and m above, are read through the indexer, so each must be present
			// or a KeyNotFoundException is thrown before any layer changes.
			int c = System.Convert.ToInt32(option["c"]);
			int s = System.Convert.ToInt32(option["s"]);

			int d;
			if (m==0) {//表示順を浅い層にする
				d = parent_in.depth;
			}
			else {// 表示順を深い層にする
				// Deep placement puts the effect 10 above the Name layer's depth, e.g. depth 50
				// gives 60.
				d = theShallow.depth + 10;
			}

			// The fade-in layer is cleared even when op selects no effect, so op 7 or an
			// out-of-range op removes any running fade-in without starting another.
			parent_in.RemoveAllChildren();

			// setting only decides whether an effect is created. op 8 reuses the op5 style, and op
			// 7 or any value outside 0..8 leaves setting empty.
			switch (op) {
				case 0:
					setting = "FadeIn_" + "op0";
					break;
				case 1:
					setting = "FadeIn_" + "op1";
					break;
				case 2:
					setting = "FadeIn_" + "op2";
					break;
				case 3:
					setting = "FadeIn_" + "op3";
					break;
				case 4:
					setting = "FadeIn_" + "op4";
					break;
				case 5:
					setting = "FadeIn_" + "op5";
					break;
				case 6:
					setting = "FadeIn_" + "op6";
					break;
				case 7:
					setting = string.Empty;// ノーエフェクト op=7 はエフェクトなしを表すが、Bug対応はしない
					break;
				case 8:
					setting = "FadeIn_" + "op5";
					break;
			}
			//ノーエフェクトでなければエフェクトをかける
			if ( setting.Length > 0 ){
				Layer layer = Layer.CreateLayer<Layer>();
				FadeInBase script = null;
				switch (op) {
					case 0:
						script = layer.gameObject.AddComponent<FadeIn_op0>();
						break;
					case 1:
						script = layer.gameObject.AddComponent<FadeIn_op1>();
						break;
					case 2:
						script = layer.gameObject.AddComponent<FadeIn_op2>();
						break;
					case 3:
						script = layer.gameObject.AddComponent<FadeIn_op3>();
						break;
					case 4:
						script = layer.gameObject.AddComponent<FadeIn_op4>();
						break;
					case 5:
						script = layer.gameObject.AddComponent<FadeIn_op5>();
						break;
					case 6:
						script = layer.gameObject.AddComponent<FadeIn_op6>();
						break;
					case 8:
						script = layer.gameObject.AddComponent<FadeIn_op5>();
						break;
				}
				parent_in.AddChild (layer);
				ScriptsParameter.Col col = changeColnum (c);
				
				// Screen size comes from Setting, and the skip-to-save-page flag is passed on to
				// the effect. InitParam runs before the depth, color and speed setters.
				script.InitParam(actor, Setting.width, Setting.height,systemOption.isSkipToSavePage);
				script.SetDepth (d);
				script.SetColor (col);
				script.SetSpeed (s);
			}

			// The fade-out layer is emptied in the same call, after the new effect is attached, so
			// no earlier fade-out stays alongside it.
			parent_out.RemoveAllChildren ();
		}

		/// <summary>
		/// Maps color codes 0..4 to white, black, red, blue and yellow. Any other code, including a
		/// negative one, yields Col.non.
		/// </summary>
		private ScriptsParameter.Col changeColnum( int col){
			switch (col) {
				case 0 :
					return ScriptsParameter.Col.white;
				case 1 :
					return ScriptsParameter.Col.black;
				case 2 :
					return ScriptsParameter.Col.red;
				case 3 :
					return ScriptsParameter.Col.blue;
				case 4 :
					return ScriptsParameter.Col.yellow;
				default :
					return ScriptsParameter.Col.non;
				}
			}
		}
	}
