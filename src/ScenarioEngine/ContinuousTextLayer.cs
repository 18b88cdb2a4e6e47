/*
 * Reveals a list of Characters one after another at a fixed interval on top of TextLayer.
 * AppendContinuously stores the list, deactivates every Character and passes them to AppendLeft;
 * each later Update works out from accumulated time how many should be visible, activates the new
 * ones, optionally spawns fading copies, reports each through onAddChara and, once the last is
 * shown, resets state and calls onFinish. isSkip makes the next Update reveal everything left at
 * once. Clear ends a run without calling onFinish and leaves isSkip as it is.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace ScenarioEngine
{
    /// <summary>
    /// 連続描画用のレイヤー
    /// 
    /// </summary>
    public class ContinuousTextLayer : TextLayer
    {
        //lsfearオプション
        public const string FEAR_FADE_EFFECT_ADD_NAME = "_FearFadeChild";


        /// <summary>
        /// Frame on which the run began; Update does nothing during that frame, so the first reveal
        /// happens on the next one.
        /// </summary>
        private int startFrame = 0;
        private float deltaTime = 0.0f;
        /// <summary>
        /// Number of characters already revealed; the next Update starts from here.
        /// </summary>
        private int previousIndex = 0;
        private float interval = 0.0f;
        private System.Action onFinish = null;
        private System.Action<Character, int> onAddChara = null;
        private List<Character> continuousCharacters = new List<Character>();

        public bool isProcessing { get; private set; }
        /// <summary>
        /// スキップするかどうか
        /// </summary>
        public bool isSkip { get; set; }

        /// <summary>
        /// With targetFrameRate 60 this is about 0.0167 seconds.
        /// </summary>
        private float oneFrameTime { get { return (1.0f / Application.targetFrameRate); } }

        protected override void Awake()
        {
            base.Awake();
        }

        public override void Initialize(int width, int height)
        {
            base.Initialize(width, height);
        }

        /// <summary>
        /// 連続して描画する
        /// </summary>
        /// <param name="characters">連続描画で表示する文字</param>
        /// <param name="interval">文字が表示される間隔</param>
        /// <param name="onFinish">終了時に行われるメソッド</param>
        public void AppendLeftContinuously(List<Character> characters, float interval, Action onFinish)
        {
            AppendLeftContinuously(characters, interval, onFinish, null);
        }

        /// <summary>
        /// 連続して描画する
        /// </summary>
        /// <param name="characters">連続描画で表示する文字</param>
        /// <param name="interval">文字が表示される間隔</param>
        /// <param name="onFinish">終了時に行われるメソッド</param>
        public void AppendLeftContinuously(List<Character> characters, float interval, Action onFinish, Action<Character, int> onAddChara)
        {
            AppendContinuously(characters, interval, onFinish, onAddChara);
        }

        /// <summary>
        /// 描画している文字を空にする 
        /// Layer_Text、Layer_TextAdvの連続描画シナリオに利用
        /// </summary>
        public override void Clear()
        {
            base.Clear();
            // This is the list object passed to AppendContinuously, so the caller's list is
            // emptied too.
            continuousCharacters.Clear();

            onFinish = null;
            onAddChara = null;
            previousIndex = 0;
            deltaTime = 0;
            isProcessing = false;
        }

        /// <summary>
        /// Updateメソッドで処理を行うことで、時間の計算を行う
        /// </summary>
        private void Update()
        {
            if (continuousCharacters.Count == 0)
            {
                return;
            }

            if (startFrame == Time.frameCount)
            {
                return;
            }

            var startIndex = previousIndex;
            var endIndex = continuousCharacters.Count;

            if (!isSkip)
            {
                //経過時間が1フレームの時間を大きく超えている場合は
                //補正の意味で1フレームの時間に補正
                float t = Time.deltaTime;
                // A long frame counts as one normal frame: at 60 fps a 0.05 s step is over 0.025
                // and adds only 0.0167, so text does not leap ahead after a stall.
                if (t >= oneFrameTime * 1.5f)
                {
                    t = oneFrameTime;
                }

                deltaTime += t;

                // Total due so far: interval 0.05 and deltaTime 0.12 give 2; nothing is done until
                // a new character is due.
                endIndex = (int)(deltaTime / interval);
                if (endIndex == startIndex)
                {
                    return;
                }

                if (endIndex > continuousCharacters.Count)
                {
                    endIndex = continuousCharacters.Count;
                }
            }

            // Only the characters newly due this frame.
            List<Character> subset = continuousCharacters.Skip(startIndex).Take(endIndex - startIndex).ToList();
            previousIndex = endIndex;

            ApplyTextOutline(subset);
            //fearfade

			float FadeTime = 1f;
			
			foreach (var c in subset)
            {
                c.Activate();
                c.MarkAsChanged();

				// Each copy is put in the current text layer at the glyph's position, moves 20
				// units down and fades out over FadeTime, then is destroyed after that time;
				// isCopyObject stops Character.Update from shaking it.
				if (StateController.istextFearfade)
				{
					var lt = LayerManager.GetCurrentTextLayer<TextLayer>();

					GameObject obj = null;
					obj = GameObject.Instantiate(c.gameObject);
					obj.name = c.gameObject.name + FEAR_FADE_EFFECT_ADD_NAME;
					obj.transform.parent = lt.transform;

					obj.transform.localPosition = c.gameObject.transform.localPosition;
					obj.transform.localScale = c.gameObject.transform.localScale;

					obj.GetComponent<Character>().isCopyObject = true;

					var twPos = UITweener.Begin<TweenPosition>(obj, FadeTime);
					twPos.from = obj.transform.localPosition;
					twPos.to = new Vector3(obj.transform.localPosition.x, obj.transform.localPosition.y - 20f, obj.transform.localPosition.z);
					twPos.ignoreTimeScale = false;
					var tw = UITweener.Begin<TweenAlpha>(obj, FadeTime);
					tw.from = 1;
					tw.to = 0;
					tw.ignoreTimeScale = false;
					GameObject.Destroy(obj, FadeTime);
				}
			}

            if (IsDisableOutLine)
            {
                // Removes the outline effect from the whole run on each step, not only the new
                // characters.
                foreach(var cd in continuousCharacters)
                {
                    cd.uiLabel.effectStyle = UILabel.Effect.None;
                }
            }

            if (onAddChara != null)
            {
                // The index passed is the position in the whole run, starting at startIndex.
                int i = startIndex;
                foreach (var c in subset)
                {
                    onAddChara(c, i);
                    i++;
                }
            }

            if (continuousCharacters.Count == endIndex)
            {
                isProcessing = false;
                isSkip = false;

                previousIndex = 0;
                continuousCharacters.Clear();

                // State is reset first, and the callback is moved to a local and the field nulled
                // before calling it, so the callback can start a new run without it being
                // overwritten or called twice.
                var finish = onFinish;
                onFinish = null;
                if (finish != null)
                {
                    finish();
                }
            }
        }

        /// <summary>
        /// 連続して描画する
        /// </summary>
        /// <param name="characters">連続描画で表示する文字</param>
        /// <param name="interval">文字が表示される間隔</param>
        private void AppendContinuously(List<Character> characters, float interval, Action onFinish, Action<Character, int> onAddChara)
        {
            // With an empty list or a run already going, the callback is called at once and
            // nothing is queued; the current run carries on.
            if (characters.Count == 0 || isProcessing)
            {
                if (onFinish != null)
                {
                    onFinish();
                }
                return;
            }

            this.interval = interval;
            isProcessing = true;
            // Kept by reference; it is cleared when the run ends or Clear is called.
            continuousCharacters = characters;
            deltaTime = 0.0f;
            startFrame = Time.frameCount;
            previousIndex = 0;////スキップするとピッチが上がるので0を指定

            this.onFinish = onFinish;
            this.onAddChara = onAddChara;

            foreach (var c in continuousCharacters)
            {
                c.Deactivate();
            }

            // Every character is laid out now while hidden; Update only activates them.
            AppendLeft(continuousCharacters);
        }

    }
}
