/*
 * Drives a fade in either direction as coroutines. FadeOut and FadeIn run only while state is
 * FadeNotStarted, so a request made during a running fade is dropped. A run sets state, raises its
 * start event if it has subscribers, and waits for the subclass's OnFadeOut or OnFadeIn coroutine.
 * It then raises the finished event and returns state to FadeNotStarted. Unity's Awake forwards to
 * the abstract OnAwake for subclass setup.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Obnedor {
    /// <summary>
    /// Base class of FadeVeil. This should not be used alone.
    /// </summary>
    public abstract class FadeVeilBase : MonoBehaviour {
        /// <summary>
        /// FadeNotStarted is also the idle value: each finished fade returns to it, so it does not
        /// mean no fade has ever run.
        /// </summary>
        public enum State {
            FadeNotStarted = 0,
            FadeOutTween = 1,
            FadeInTween = 2,
        }

        public State state { get; private set; }

        public event Action onFadeOutStart;
        public event Action onFadeOutFinished;
        public event Action onFadeInStart;
        public event Action onFadeInFinished;

        /** The initialized callback must be overrided. */
        public abstract void OnAwake();

        void Awake() {
            OnAwake();
        }

        public IEnumerator FadeOut() {
            if ( state == State.FadeNotStarted ) {
                yield return StartCoroutine( FadeOutExec() );
            }
            // Yields one frame whether or not the fade ran, so a dropped request still takes a
            // frame.
            yield return null;
        }

        IEnumerator FadeOutExec() {
            state = State.FadeOutTween;

            if ( onFadeOutStart != null ) {
                onFadeOutStart();
            }

            yield return StartCoroutine( OnFadeOut() );

            if ( onFadeOutFinished != null ) {
                onFadeOutFinished();
            }

            state = State.FadeNotStarted;
        }

        public IEnumerator FadeIn() {
            if ( state == State.FadeNotStarted ) {
                yield return StartCoroutine( FadeInExec() );
            }
            yield return null;
        }

        IEnumerator FadeInExec() {
            state = State.FadeInTween;

            if ( onFadeInStart != null ) {
                onFadeInStart();
            }

            yield return StartCoroutine( OnFadeIn() );

            if ( onFadeInFinished != null ) {
                onFadeInFinished();
            }

            state = State.FadeNotStarted;
        }

        protected abstract IEnumerator OnFadeOut();
        protected abstract IEnumerator OnFadeIn();
    }
}
