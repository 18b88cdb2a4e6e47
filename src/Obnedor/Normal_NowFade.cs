/*
 * Fade-out matches NormalFade, tweening alpha from 0.01 to 1 over speed seconds and waiting on a
 * one-shot finished flag. Fade-in does no tween. OnAwake tints the texture with color.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Obnedor {
    /// <summary>
    /// 画像が無い　Fade処理の流れだけが生きてる。
    /// </summary>
    public class Normal_NowFade : FadeVeilBase {
        [SerializeField] UITexture texture;
        [SerializeField] Color32 color = Color.black;
        [SerializeField] float speed = 3f;

        public override void OnAwake() {
            texture.color = color;
        }

        protected override IEnumerator OnFadeIn() {
            // Alpha drops straight to 0 and the coroutine ends, so fade-in completes in the frame
            // it starts.
            texture.alpha = 0.0f;
            yield break;
        }

        protected override IEnumerator OnFadeOut() {
            texture.alpha = 0.01f;
            var isFinish = false;
            var ta = TweenAlpha.Begin( gameObject, speed, 1.0f );
            EventDelegate.Add( ta.onFinished, LambdaCallback.Create( gameObject, () => {
                isFinish = true;
            }, true ).Exec, true );
            while ( !isFinish ) {
                yield return null;
            }
        }
    }
}
