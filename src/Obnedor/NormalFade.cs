/*
 * Fades by setting the texture's alpha and starting a TweenAlpha on this game object that lasts
 * speed seconds. Fade-out goes from 0.01 to 1 and fade-in from 1 to 0.01. OnAwake tints the
 * texture with color.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Obnedor {
    /// <summary>
    /// The basic fade pattern.
    /// </summary>
    public class NormalFade : FadeVeilBase {
        [SerializeField] UITexture texture;
        [SerializeField] Color32 color = Color.black;
        [SerializeField] float speed = 3f;

        public override void OnAwake() {
            texture.color = color;
        }

        protected override IEnumerator OnFadeIn() {
            texture.alpha = 1.0f;
            var isFinish = false;
            var ta = TweenAlpha.Begin( gameObject, speed, 0.01f );
            // The callback is added one-shot and only flips isFinish; the loop below polls that
            // flag each frame, so the coroutine, and the base class waiting on it, ends when the
            // tween does.
            EventDelegate.Add( ta.onFinished, LambdaCallback.Create( gameObject, () => {
                isFinish = true;
            }, true ).Exec, true );
            while ( !isFinish ) {
                yield return null;
            }
        }

        protected override IEnumerator OnFadeOut() {
            Debug.Log( "onFadeout start" );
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
