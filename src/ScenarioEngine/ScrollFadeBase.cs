/*
 * Moves two layer GameObjects with a TweenPosition on its own transform: each frame Layer1 copies
 * this transform's local position and Layer2 follows at offset Delta. InitParameter must be called
 * before the first Update, since it assigns the layers. When the tween finishes, OnFinish puts
 * Image on Layer1's first child texture and moves Layer1 onto Layer2; the next Update then calls
 * OnFinish again, which destroys the parent GameObject.
 */
using UnityEngine;

namespace ScenarioEngine
{
	public class ScrollFadeBase : MonoBehaviour
	{
		[SerializeField]
		TweenPosition TP;
		GameObject Layer1;
		GameObject Layer2;

		Vector3 Delta;
		Texture Image;
		int destroyCounter;

		void Awake()
		{
			TP = gameObject.AddComponent<TweenPosition>();
			TP.style = UITweener.Style.Once;
			EventDelegate.Set(TP.onFinished, OnFinish);
			TP.ignoreTimeScale = false;
			// The tween stays idle until InitParameter sets its range and enables it.
			TP.enabled = false;
		}

		// Use this for initialization
		void Start()
		{

		}

		// Update is called once per frame
		void Update()
		{
			if (destroyCounter == 0)
			{
				UpdatePosition();
			}
			else
			{
				OnFinish();
			}
		}

		//現在位置を子オブジェクトに計算
		void UpdatePosition()
		{
			var pos = this.transform.localPosition;
			Layer1.transform.localPosition = new Vector3(pos.x, (pos.y), pos.z);
			Layer2.transform.localPosition = Layer1.transform.localPosition + Delta;

		}

		//開始要求
		public void InitParameter(GameObject l1, GameObject l2, Vector3 dlt, Vector3 start, Vector3 end, float duration, Texture img)
		{
			Layer1 = l1; Layer2 = l2;
			Delta = dlt;
			Image = img;

			TP.delay = 0.01f;
			TP.from = start;
			TP.to = end;
			TP.duration = duration;
			TP.enabled = true;
		}

		//終了処理
		public void OnFinish()
		{
			if (destroyCounter == 0)
			{
				UpdatePosition();
				// Layer1 must have a first child carrying a UITexture.
				var uiTex = Layer1.transform.GetChild(0).GetComponent<UITexture>();
				uiTex.mainTexture = Image;
				uiTex.material = new Material(uiTex.shader);

				Layer1.transform.localPosition = Layer2.transform.localPosition;
			}
			else
			{
				Destroy(transform.parent.gameObject);
			}
			// The first call raises the counter from 0 to 1, so every later call takes the destroy
			// branch.
			destroyCounter += 1;
		}
	}
}
