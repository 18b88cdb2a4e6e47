using System.Collections.Generic;
using UnityEngine;

namespace ScenarioEngine.Plugin {
    public class AutoSave : Plugin {
        public AutoSave(Actor actor) : base(actor) {
        }

        /// <summary>
        /// While skipping, the save still happens when autosave is enabled, through the same path
        /// as Do.
        /// </summary>
        public override void Skip(Dictionary<string, string> option, Actor.SystemOption systemOption) {
            if(!systemOption.isAutoSave) {
                return;
            }
            Do(option, systemOption);
        }

        public override void Do(Dictionary<string, string> option, Actor.SystemOption systemOption) {
            if(!systemOption.isAutoSave) {
                return;
            }

            Save(actor, option);
        }

        public static void Save(Actor actor, Dictionary<string, string> option) {
            // An explicit "def" option gives the saved text; otherwise the actor's next page
            // string is used.
            var text = string.Empty;
            if(option != null && option.ContainsKey("def")) {
                text = option["def"];
            }
            else {
                text = actor.GetNextPageString();
            }

            SaveData.ToNextPage(text);
        }
    }
}
