/*
 * Covers the area with horizontal strips of a solid-colour sprite, each growing from zero height
 * in staggered order from the top down. OnAwake builds a template strip, setColor and setSpeed
 * adjust its colour and the timing, and action copies it down the full Height and then destroys
 * the template, so colour and speed must be set before action runs.
 */
using UnityEngine;

namespace ScenarioEngine
{
	public class FadeOut_op6 : FadeOutBase
	{
		[SerializeField]
		UISprite tex;
		GameObject texSample;
		[SerializeField]
		float[] speed;
		UITweener tw = null;
		float twtTime = 0.1f;

		protected override void OnAwake()
		{
			//下準備
			Layer layer = Layer.CreateLayer<Layer>();
			layer.gameObject.transform.parent = this.transform;
			tex = layer.gameObject.AddComponent<UISprite>();
			Utility.AddWhiteAtlas(tex);

			//横長にしとく・1小さい
			tex.width = 960 + 80;
			tex.height = 32;
			tex.pivot = UIWidget.Pivot.TopLeft;

			speed = new float[] { 1.0f , 2.0f , 4.0f };

			layer.x = -50;
			layer.y = 50;

			texSample = tex.gameObject;
		}

		protected override void action()
		{
			int i;
			// Staggers the strips across twtTime: Height 960 and 32-pixel strips give 30 strips,
			// so twtTime 0.1 gives a step of about 0.0033 s, and each strip grows over ten steps.
			float singleTime = this.twtTime / (Height / tex.height);
			float limitTime = singleTime * 10;
			float delay = 0;



			tex.depth = this.depth;

			for (i = 0; i < this.Height; i += tex.height)
			{
				//分割された個数に応じて調整する
				//レイヤーのテクスチャの高さ　掛ける　個数
				this.MakeCopy(i, delay, limitTime);
				delay += singleTime;
			}
			// Drops the extra step added after the last strip, so the wait is that strip's delay
			// plus its growth time.
			delay -= singleTime;

			if (!Skip)
			{
				mActor.StartWaitLoop(delay + limitTime);
			}
			//元となるオブジェは削除
			GameObject.Destroy(texSample);
		}

		void MakeCopy(int y, float delay, float Duration)
		{
			GameObject obj = GameObject.Instantiate(texSample);

			obj.transform.parent = this.transform;
			obj.transform.localRotation = Quaternion.identity;
			// Zero y scale keeps the strip invisible until its tween runs or Skip sets full scale.
			obj.transform.localScale = new Vector3(1, 0, 1);
			obj.transform.localPosition = new Vector3(0, -y, 0);

			if (Skip)
			{
				obj.transform.localScale = new Vector3(1, 1, 1);
			}
			else
			{
				tw = TweenScale.Begin(obj, Duration, new Vector3(1, 1, 1));
				tw.delay = delay;
				tw.ignoreTimeScale = false;
			}
		}

		protected override void initParam(Actor act)
		{
			// Offsets relative to a 640 x 960 area: Width 640 and Height 960 give (0, 0).
			this.transform.localPosition = new Vector3(-(Width - 640) / 2, (Height - 960) / 2,this.transform.localPosition.z);
		}

		protected override void setColor(ScriptsParameter.Col col)
		{
			//全体の色を変更
			tex.color = sp.GetColor(col);
		}

		protected override void setSpeed(int idx)
		{
			// An out-of-range index keeps the current twtTime, 0.1 unless set before.
			if (idx >= 0 && idx < speed.Length)
			{
				twtTime = speed[idx];
			}
		}
	}
}
