/*
 * Lays horizontal strips cloned from one template over the scene and shrinks every strip
 * vertically at once, then destroys itself. OnAwake builds a 1040-wide, 16-tall template on a
 * child layer. action clones it down the full Height through MakeCopy and removes the template,
 * and setSpeed picks the duration from the speed table.
 */
using UnityEngine;

namespace ScenarioEngine
{
    public class FadeIn_op4 : FadeInBase
    {
        [SerializeField]
        UISprite tex;
        /// <summary>
        /// Template the strips are cloned from. The depth and color tex holds at copy time are
        /// carried into every strip.
        /// </summary>
        GameObject texSample;

        [SerializeField]
        float[] speed;

        float twtTime = 0.1f;

        override protected void OnAwake()
        {
            // レイヤー作成
            Layer layer = Layer.CreateLayer<Layer>();
            tex = layer.gameObject.AddComponent<UISprite>();
            layer.gameObject.transform.parent = transform;
            Utility.AddWhiteAtlas(tex);
            tex.pivot = UIWidget.Pivot.TopLeft;
            tex.width = 1040;
            tex.height = 16;

            speed = new float[]{0.5f, 1f, 2f};

            texSample = tex.gameObject;
        }

        // Actionの処理
        override protected void action()
        {
            tex.depth = depth;

            // Walks down in 16-unit steps until Height is covered. With Height 1138 the last strip
            // starts at 1136, giving 72 strips, the last one reaching past Height.
            for (int i = 0; i < Height; i+=tex.height)
            {
                 MakeCopy(i, twtTime);
            }

            if (Skip)
            {
                Destroy(gameObject);
            }
            else
            {
                mActor.StartWaitLoop(twtTime);
                // ディレイ開始
                Utility.DelayUpdate(twtTime, () =>
                {
                    Destroy(gameObject);
                });
            }

            Destroy(texSample);
        }

        // コピー
        void MakeCopy(int y, float Duration)
        {
            GameObject _tex_Add = UnityEngine.Object.Instantiate(texSample);
            _tex_Add.transform.parent = transform;
            _tex_Add.transform.localRotation = Quaternion.identity;
            _tex_Add.transform.localScale = new Vector3(1, 1, 1);
            // y is negated so the rows stack downward from the top-left origin.
            _tex_Add.transform.localPosition = new Vector3(0, -y, 0);
            // Skipping creates each strip already flat rather than tweening it.
            if (Skip)
            {
                _tex_Add.transform.localScale = new Vector3(1, 0, 1);
            }
            else
            {
                TweenScale _TWTScale = TweenScale.Begin(_tex_Add, Duration, new Vector3(1, 0, 1));
                _TWTScale.ignoreTimeScale = false;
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
