using System.Collections.Generic;
using UnityEngine;

namespace ScenarioEngine.Plugin {
    public class BGM : Plugin {
        public const float DURATION = 2.0f;
        private Dictionary<string, string> skipBGM = new Dictionary<string, string>();
        public BGM(Actor actor) : base(actor) {
        }

        public override void Skip(Dictionary<string, string> option, Actor.SystemOption systemOption) {
            // Only the last BGM command seen during a skip is kept; earlier ones are replaced.
            skipBGM = option;
        }

        public override void OnSkipFinish() {
            // Replays that kept command once the skip ends, with every system option false.
            Do(skipBGM, new Actor.SystemOption(false, false, false));
        }

        public override void Do(Dictionary<string, string> option, Actor.SystemOption systemOption) {
            // Fades when a "fade" key is present or when "f" is "2".
            var hasFadeOption = option.ContainsKey("fade");
            if(!hasFadeOption && option.ContainsKey("f")) {
                hasFadeOption = option["f"].Equals("2")?true:false;
            }
            // A "/" in the source command stops the music instead of playing "def".
            if(option["sourceCommand"].Contains("/")) {
                if(hasFadeOption) {
                    BGMPlayer.Stop(DURATION);
                }
                else {
                    BGMPlayer.Stop();
                }
            }
            else {
                var filename = option["def"];
                if(hasFadeOption) {
                    BGMPlayer.Play(filename, DURATION);
                }
                else {
                    BGMPlayer.Play(filename, 0);
                }
            }
            
        }
    }
}
