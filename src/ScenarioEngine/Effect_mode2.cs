/*
 * Wobbles its object's scale on a two-second sine and cosine cycle whose depth grows with
 * strength, and fades its UITexture's alpha over a time given in frames. A positive wait makes the
 * actor wait that long, after which Update starts the fade-out; FadeOutAndFinish starts one on
 * request and Remove destroys it at once. A finished fade-out destroys the effect; a finished
 * fade-in only stops fading.
 */
using UnityEngine;

namespace ScenarioEngine
{
	/// <summary>
	/// Warping(画面のゆがみ)
	/// </summary>
	public class Effect_mode2 : EffectBase
	{
		/// <summary>
		/// 強さ1あたりのゆがみ率
		/// </summary>
		private const float WARP_RATE = 0.01f;
		/// <summary>
		/// ゆがみ1周期の秒数
		/// </summary>
		private const float WARP_PERIOD = 2f;
		private UITexture texture;
		private int strength;
		/// <summary>
		/// 表示時間(秒、-1は終了指示まで)
		/// </summary>
		private float wait;
		private float fadeTime;
		private float time;
		private float fadeElapsed;
		/// <summary>
		/// 1:フェードイン中 -1:フェードアウト中 0:なし
		/// </summary>
		private int fadeDirection;

		/// <summary>
		/// 初期化
		/// </summary>
		/// <param name="strength">ゆがみの強さ</param>
		/// <param name="wait">表示時間(秒)</param>
		/// <param name="fade">フェード時間(フレーム)</param>
		public void Initialize(Actor actor, int fps, Layer layer, int strength, float wait, int fade)
		{
			this.actor = actor;
			this.fps = fps;
			this.strength = strength;
			this.wait = wait;
			fadeTime = FrameToTime(fade);
			texture = GetComponent<UITexture>();

			// 時間指定があれば終わるまでスクリプトを待たせる
			if (wait > 0)
			{
				actor.StartWaitLoop(wait);
			}
		}

		/// <summary>
		/// フェードインして表示
		/// </summary>
		public void StartFadeIn()
		{
			texture.alpha = 0;
			fadeElapsed = 0;
			fadeDirection = 1;
		}

		/// <summary>
		/// フェードアウトして終了
		/// </summary>
		public void FadeOutAndFinish(int fade)
		{
			fadeTime = FrameToTime(fade);
			fadeElapsed = 0;
			fadeDirection = -1;
		}

		/// <summary>
		/// すぐに消す
		/// </summary>
		public void Remove()
		{
			Finish();
		}

		void Update()
		{
			time += Time.deltaTime;
			float warp = strength * WARP_RATE;
			float phase = time / WARP_PERIOD * Mathf.PI * 2f;
			// Strength 10 gives a warp of 0.1, so x scale swings between 0.9 and 1.1 while y runs
			// a quarter cycle out of step.
			transform.localScale = new Vector3(1f + warp * Mathf.Sin(phase), 1f + warp * Mathf.Cos(phase), 1f);

			// 時間指定の終了
			if (wait > 0 && time >= wait && fadeDirection >= 0)
			{
				// The condition excludes direction -1, so a fade-out already under way is not
				// restarted every frame.
				fadeElapsed = 0;
				fadeDirection = -1;
			}

			if (fadeDirection == 0)
			{
				return;
			}
			fadeElapsed += Time.deltaTime;
			// A fade time of 0 reaches the end state within a single frame.
			float rate = fadeTime > 0 ? Mathf.Clamp01(fadeElapsed / fadeTime) : 1f;
			texture.alpha = fadeDirection > 0 ? rate : 1f - rate;
			if (rate < 1f)
			{
				return;
			}
			if (fadeDirection < 0)
			{
				Remove();
			}
			fadeDirection = 0;
		}
	}
}
