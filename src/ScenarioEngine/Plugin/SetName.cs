/*
 * Draws the speaker name from def onto the current name text layer, with optional position, colour
 * and alignment. Do and Skip end early when either Regist call returns true; otherwise the
 * matching Apply call runs first. While skipping, the latest option and name colour per layer are
 * stored. OnSkipFinish draws them once and then drops both dictionaries.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace ScenarioEngine.Plugin {
	public class SetName : Plugin {
		private const string NAME_COLOR = "_SetName_Color";
		public SetName(Actor actor) : base(actor) {}

		#region Skip
		private Dictionary<TextLayer, Dictionary<string, string>> skipItems = new Dictionary<TextLayer, Dictionary<string, string>>();
		private Dictionary<TextLayer, Color> skipItemColors = new Dictionary<TextLayer, Color>();
		
		public override void Skip(Dictionary<string, string> option, Actor.SystemOption systemOption) {
			if (RegistFixedParam(option)) return;
			ApplyFixedParam(option);
			if (RegistPairParam(option)) return;
			ApplyPairParam(option);

			TextLayer layer = LayerManager.GetCurrentNameLayer<TextLayer>();
			skipItems[layer] = option;
			// The colour is captured at skip time, so a later change to StateController.nameColor
			// during the skip does not affect this name.
			skipItemColors[layer] = StateController.nameColor;
		}
		public override void OnSkipFinish() {
			if (skipItems.Count ==0)
				return;
			
			foreach (var item in skipItems)
			{
				_Do(item.Key, skipItemColors[item.Key], item.Value);
			}
			
			// The dictionaries are nulled once used, so OnSkipFinish draws the stored names only
			// once.
			skipItems = null;
			skipItemColors = null;
		}
		#endregion
		
		//<cs command="setName" def="name" page="1"/>     名前指定
		public override void Do(Dictionary<string, string> option, Actor.SystemOption systemOption) {
			if (RegistFixedParam(option)) return;
			ApplyFixedParam(option);
			if (RegistPairParam(option)) return;
			ApplyPairParam(option);

			_Do(LayerManager.GetCurrentNameLayer<TextLayer>(), StateController.nameColor, option);
		}
		
		//Regist, Distinction, For Analisys
		public void _Do(TextLayer nameLayer, Color color, Dictionary<string, string> option)
		{
			String name = string.Empty;
			int posX = 0;
			int posY = 0;
			if (option.ContainsKey("def")) name = option["def"];
			
			//<cs command="setName" def="name" p="x,y" page="1" to=""/>     名前指定
			if (option.ContainsKey("p")) {
				string pos = option["p"];
				string[] poss = pos.Split(',');
				// "p" must hold two integers such as "100,40". Y is negated when passed to
				// SetAbsoluteBase.
				posX = System.Convert.ToInt32(poss[0]);
				posY = System.Convert.ToInt32(poss[1]);
				nameLayer.SetAbsoluteBase(posX, -posY);
			}

			nameLayer.Clear();

			//<cs command="setName" def="name" c="r,g,b" page="1" />     名前指定
			if (option.ContainsKey("c")) {
				string[] tmp = option["c"].Split(',');
				color = Utility.CreateColor(tmp[0], tmp[1], tmp[2]);
			}
			if (StateController.isTempTextColor) color = StateController.tempTextColor;
			
			List<Character> characters = StateController.CreateCharacters(name, color);
			
			//<cs command="setName" def="" a="c", page="1"/>     Center Setting Name horizontal (horizontal in the display area/center)
			if (option.ContainsKey("a")) {
				string pa = option["a"];
				
				float x = 0f;
				// Alignment uses the summed cell widths. For three cells 20 wide, x = 60, so "r"
				// shifts the base by -60, "c" by -30, and any other value resets it to 0.
				for (int i = 0; i < characters.Count; i++) {
					x += characters[i].cellWidth;
				}
				
				if (pa == "r") { //horizontal, right of the display area
					nameLayer.SetBaseX(-x);
				}else if (pa == "c") {
					nameLayer.SetBaseX(-x / 2f);
				}else {
					nameLayer.SetBaseX(0);
				}
			}
			nameLayer.AppendLeft(characters);
		}
	}
}
