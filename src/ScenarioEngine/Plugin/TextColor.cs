/*
 * Sets the text colour from def "r,g,b". With "start", it becomes the permanent text and name
 * colour. Without "start", it is a temporary text colour that is switched off before the next
 * PageClear plugin runs. A command without def restores the first Setting.color entry when "end"
 * is present; otherwise it drops the temporary colour. Skip behaves exactly like Do.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

namespace ScenarioEngine.Plugin {
	public class TextColor : Plugin {
		public TextColor(Actor actor) : base(actor) {
		}

		#region Skip
		public override void Skip(Dictionary<string, string> option, Actor.SystemOption systemOption) {
			Do(option, systemOption);
		}
		#endregion

		public override void Do(Dictionary<string, string> option, Actor.SystemOption systemOption) {
			if (option.ContainsKey("def")) {
				SetColor(option);
			}else {
				ResetColor(option);
			}
		}
		
		private void SetColor(Dictionary<string, string> option) {
			//<cs command="TextColor" def="180,130,80" start=""/> テキスト文字色
			string def = option["def"];
			string[] tmp = def.Split(',');

			Color colorObj = Utility.CreateColor(tmp[0], tmp[1], tmp[2]);
			if (option.ContainsKey("start")) {
				StateController.textColor = colorObj;
				StateController.nameColor = colorObj;
			} else {
				StateController.isTempTextColor = true;
				StateController.tempTextColor = colorObj;
				// This registers a callback to run before PageClear, so the temporary colour lasts
				// until the page is cleared.
				actor.RegisterPrePlugin("PageClear", PluginCallback);
			}
		}

		private void PluginCallback(Dictionary<string, string> Option) {
			StateController.isTempTextColor = false;
		}

		private void ResetColor(Dictionary<string, string> option) {
			if (option.ContainsKey("end")) {
				// "end" restores the first colour defined in Setting.color for both text and
				// names.
				StateController.textColor = Setting.color.First().Value;
				StateController.nameColor = Setting.color.First().Value;
			}else {
				StateController.isTempTextColor = false;
			}
		}
		
	}
}
