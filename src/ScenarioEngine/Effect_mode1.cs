/*
 * Fades a colored sprite in and out as a triangle wave, each flash lasting 30 frames converted to
 * seconds. With a positive loop count the actor waits for the total time; then the effect removes
 * itself, or without withdraw holds the sprite at peak alpha and stops updating. A loop count of 0
 * flashes until Finish is called.
 */
using UnityEngine;

namespace ScenarioEngine
{
	/// <summary>
	/// フラッシュ
	/// </summary>
	public class Effect_mode1 : EffectBase
	{
		/// <summary>
		/// フラッシュ1回のフレーム数
		/// </summary>
		private const int FLASH_FRAMES = 30;
		private UISprite sprite;
		/// <summary>
		/// フラッシュ回数(0は終了指示まで)
		/// </summary>
		private int loop;
		/// <summary>
		/// 時間後にフラッシュを消すかどうか
		/// </summary>
		private bool withdraw;
		private float alpha;
		private float flashTime;
		private float time;

		/// <summary>
		/// 初期化
		/// </summary>
		/// <param name="loop">フラッシュ回数</param>
		/// <param name="withdraw">時間後にフラッシュを消すかどうか</param>
		/// <param name="isFlashdepth">flashdepthNumの奥行きに置くかどうか</param>
		/// <param name="alpha">フラッシュの濃さ(0-1)</param>
		public void Initialize(UISprite sprite, Actor actor, int fps, Layer layer, int loop, Color color, bool withdraw, bool isFlashdepth, float flashdepthNum, float alpha)
		{
			this.sprite = sprite;
			this.actor = actor;
			this.fps = fps;
			this.loop = loop;
			this.withdraw = withdraw;
			this.alpha = alpha;
			flashTime = FrameToTime(FLASH_FRAMES);
			// Starting at alpha 0 keeps the sprite invisible until Update first runs.
			sprite.color = new Color(color.r, color.g, color.b, 0);

			if (isFlashdepth)
			{
				Vector3 pos = transform.localPosition;
				pos.z = flashdepthNum;
				transform.localPosition = pos;
			}

			// 回数指定があれば終わるまでスクリプトを待たせる
			if (loop > 0)
			{
				actor.StartWaitLoop(GetTotalTime());
			}
		}

		/// <summary>
		/// 演出時間(消さない場合は最後のフラッシュが最も濃くなったところで止める)
		/// </summary>
		private float GetTotalTime()
		{
			// Ending half a flash early stops at a peak: at 30 fps, 3 flashes last 3 s with
			// withdraw and 2.5 s without.
			return withdraw ? loop * flashTime : (loop - 0.5f) * flashTime;
		}

		void Update()
		{
			time += Time.deltaTime;
			if (loop > 0 && time >= GetTotalTime())
			{
				if (withdraw)
				{
					Finish();
				}
				else
				{
					sprite.alpha = alpha;
					enabled = false;
				}
				return;
			}

			float rate = (time % flashTime) / flashTime;
			// rate runs from 0 to 1 within each flash, so alpha reaches the full value at
			// mid-flash and drops back to 0.
			sprite.alpha = alpha * (1f - Mathf.Abs(rate * 2f - 1f));
		}
	}
}
