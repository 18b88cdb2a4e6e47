/*
 * Wipes away a cover row by row. Horizontal strips 32 tall are cloned from a template, and each
 * starts shrinking vertically a little after the one above it, so the reveal runs downward before
 * the object destroys itself. action derives a per-row stagger and a tween length from twtTime and
 * Height, hands both to MakeCopy, and waits for the last row to finish.
 */
using UnityEngine;

namespace ScenarioEngine
{
    public class FadeIn_op6 : FadeInBase
    {
        [SerializeField]
        UISprite tex;
        GameObject texSample;
        [SerializeField]
        float[] speed;

        UITweener tw;

        float twtTime = 0.1f;
        override protected void OnAwake()
        {
            // レイヤー作成
            Layer layer1 = Layer.CreateLayer<Layer>();
            tex = layer1.gameObject.AddComponent<UISprite>();
            layer1.gameObject.transform.parent = transform;
            Utility.AddWhiteAtlas(tex);
            tex.pivot = UIWidget.Pivot.TopLeft;
            tex.width = 1040;
            tex.height = 32;

            layer1.x=-50;
            layer1.y=50;

            speed = new float[]{1f, 2f, 4f};

            texSample = tex.gameObject;
        }

        // Actionの処理
        override protected void action()
        {
            // Stagger per row. Height / tex.height is integer division, so with Height 1138 and
            // twtTime 1 the divisor is 35 and singleTime is about 0.0286 s. Height must be at
            // least 32 for the divisor to be non-zero.
            float singleTime = twtTime / (Height/tex.height); 
            // Each row takes ten staggers to collapse, about 0.286 s in that example.
            float Duration = singleTime *10; 
            float delay=0;
            tex.depth = depth;

            for (int i = 0; i < Height; i+=tex.height)
            {
                 MakeCopy(i, delay,Duration);
                 delay+=singleTime;
            }
            // The loop adds one stagger after the last row (36 rows for Height 1138), so this
            // brings delay back to the last row's start: 35 × 0.0286 ≈ 1 s. Waiting delay +
            // Duration, about 1.29 s, lets that row finish.
            delay-= singleTime;

            if (Skip)
            {
                Destroy(gameObject);
            }
            else
            {
                mActor.StartWaitLoop(delay+Duration);
                // ディレイ開始
                Utility.DelayUpdate(delay+Duration, () =>
                {
                    Destroy(gameObject);
                });
            }

            Destroy(texSample);
        }

        // コピー
        void MakeCopy(int y, float delay,float Duration)
        {
            GameObject _tex_Add = UnityEngine.Object.Instantiate(texSample);
            _tex_Add.transform.parent = transform;
            _tex_Add.transform.localRotation = Quaternion.identity;
            _tex_Add.transform.localScale = new Vector3(1, 1, 1);
            _tex_Add.transform.localPosition = new Vector3(0, -y, 0);
            if (Skip)
            {
                _tex_Add.transform.localScale = new Vector3(1, 0, 1);
            }
            else
            {
                tw = TweenScale.Begin(_tex_Add, Duration, new Vector3(1, 0, 1));
                tw.delay = delay;
                tw.ignoreTimeScale = false;
            }            
        }

        // 初期化パラメータの設定
        override protected void initParam(Actor act)
        {
            transform.localPosition = new Vector3(-(Width - 640) / 2, (Height - 960) / 2, transform.localPosition.z);
        }

        // 色を反映
        override protected void setColor(ScriptsParameter.Col col)
        {
            tex.color = sp.GetColor(col);
        }

        // 速度を反映
        override protected void setSpeed(int idx)
        {
            if (idx < 0 || idx >= speed.Length)
                return;

            twtTime = speed[idx];
            return;
        }
    }
}
