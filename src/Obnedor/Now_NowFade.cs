/*
 * Fade veil with no visuals: setup and both fades end at once, leaving only the base class's state
 * changes and events.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Obnedor {
    /// <summary>
    /// フェイド無し＝即時黒色真っ暗に なります。
    /// スキャンライン等ゲーム進行バックに見えにくい表現を混合するため継承しています。
    /// </summary>
    public class Now_NowFade : FadeVeilBase {
        public override void OnAwake() {
        }

        protected override IEnumerator OnFadeIn() {
            yield break;
        }

        protected override IEnumerator OnFadeOut() {
            yield break;
        }
    }
}
