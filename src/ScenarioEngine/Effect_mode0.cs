/*
 * Shakes the chosen layers up and down on a sine wave of fixed amplitude around where they stood
 * at Initialize. Periods given in frames become seconds through fps. With a positive loop count
 * the actor waits for the whole run and the effect ends itself; otherwise it runs until Finish,
 * which puts the layers back.
 */
using System.Collections.Generic;
using UnityEngine;

namespace ScenarioEngine
{
	/// <summary>
	/// 画面ゆらし
	/// </summary>
	public class Effect_mode0 : EffectBase
	{
		/// <summary>
		/// ゆれ幅
		/// </summary>
		private const float SHAKE_WIDTH = 10f;
		private List<Layer> layers = new List<Layer>();
		private List<Vector3> positions = new List<Vector3>();
		/// <summary>
		/// ループ回数(0は終了指示まで)
		/// </summary>
		private int loop;
		/// <summary>
		/// ループ周期(秒)
		/// </summary>
		private float period;
		private float time;

		/// <summary>
		/// 初期化
		/// </summary>
		/// <param name="loop">ループ回数</param>
		/// <param name="period">ループ周期(フレーム)</param>
		/// <param name="layerNames">ゆらすレイヤー</param>
		public void Initialize(Actor actor, int fps, int loop, int period, List<string> layerNames)
		{
			this.actor = actor;
			this.fps = fps;
			this.loop = loop;
			this.period = FrameToTime(period);
			foreach (string name in layerNames)
			{
				Layer layer = LayerManager.GetLayer<Layer>(name);
				layers.Add(layer);
				// Start positions are stored so each frame offsets from them instead of
				// accumulating drift.
				positions.Add(layer.transform.localPosition);
			}

			// 回数指定があれば終わるまでスクリプトを待たせる
			if (loop > 0)
			{
				actor.StartWaitLoop(loop * this.period);
			}
		}

		void Update()
		{
			time += Time.deltaTime;
			if (loop > 0 && time >= loop * period)
			{
				Finish();
				return;
			}

			// One period is a full up-and-down swing of ±10 units; with a 0.5 s period the peak
			// comes at 0.125 s.
			float offset = SHAKE_WIDTH * Mathf.Sin(time / period * Mathf.PI * 2f);
			for (int i = 0; i < layers.Count; i++)
			{
				layers[i].transform.localPosition = positions[i] + new Vector3(0, offset, 0);
			}
		}

		/// <summary>
		/// レイヤーを元の位置に戻して終了
		/// </summary>
		public override void Finish()
		{
			for (int i = 0; i < layers.Count; i++)
			{
				layers[i].transform.localPosition = positions[i];
			}
			base.Finish();
		}
	}
}
