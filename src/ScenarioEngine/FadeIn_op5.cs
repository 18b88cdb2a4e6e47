/*
 * Combines the horizontal and vertical strip wipes: rows of 1040 by 16 and columns of 16 by 1138
 * are cloned from two templates into a grid. All the strips shrink at the same time, rows
 * vertically and columns sideways, after which the object destroys itself. OnAwake builds both
 * templates on child layers. action sets their depth, clones them through MakeCopy1 and MakeCopy2,
 * and removes the templates. setColor paints both templates so every clone shares the color.
 */
using UnityEngine;

namespace ScenarioEngine
{
    public class FadeIn_op5 : FadeInBase
    {
        [SerializeField]
        UISprite tex1;
        [SerializeField]
        UISprite tex2;
        /// <summary>
        /// Templates for the rows and for the columns. Whatever tex1 and tex2 hold when action runs
        /// is copied into every strip.
        /// </summary>
        GameObject texSample1;
        GameObject texSample2;

        [SerializeField]
        float[] speed;

        float twtTime = 0.1f;

        override protected void OnAwake()
        {
            // レイヤー作成
            Layer layer1 = Layer.CreateLayer<Layer>();
            tex1 = layer1.gameObject.AddComponent<UISprite>();
            layer1.gameObject.transform.parent = transform;
            Utility.AddWhiteAtlas(tex1);
            tex1.pivot = UIWidget.Pivot.TopLeft;
            tex1.width = 1040;
            tex1.height = 16;

            Layer layer2 = Layer.CreateLayer<Layer>();
            tex2 = layer2.gameObject.AddComponent<UISprite>();
            layer2.gameObject.transform.parent = transform;
            Utility.AddWhiteAtlas(tex2);
            tex2.pivot = UIWidget.Pivot.TopLeft;
            tex2.width = 16;
            tex2.height = 1138;

            speed = new float[]{0.5f, 1f, 2f};

            texSample1 = tex1.gameObject;
            texSample2 = tex2.gameObject;
        }

        // Actionの処理
        override protected void action()
        {
            tex1.depth = depth;
            tex2.depth = depth;

            // Rows every 16 units down to Height; with Height 1138 that is 72 rows.
            for (int i = 0; i < Height; i+=tex1.height)
            {
                 MakeCopy1(i, twtTime);
            }

            // Columns every 16 units across 1040 give 65 columns, so 137 strips in total with
            // Height 1138.
            for (int i = 0; i < 1040; i+=tex2.width)
            {
                 MakeCopy2(i, twtTime);
            }

            // Both sets of tweens share twtTime, so a single wait and a single delayed destroy
            // cover them all. When skipping, every strip was already created collapsed and the
            // object goes at once.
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

            Destroy(texSample1);
            Destroy(texSample2);
        }

        // コピー
        void MakeCopy1(int y, float Duration)
        {
            GameObject _tex_Add = UnityEngine.Object.Instantiate(texSample1);
            _tex_Add.transform.parent = transform;
            _tex_Add.transform.localRotation = Quaternion.identity;
            _tex_Add.transform.localScale = new Vector3(1, 1, 1);
            // Rows sit at negative y so they stack downward from the top-left origin.
            _tex_Add.transform.localPosition = new Vector3(0, -y, 0);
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

        // コピー
        void MakeCopy2(int x, float Duration)
        {
            GameObject _tex_Add = UnityEngine.Object.Instantiate(texSample2);
            _tex_Add.transform.parent = transform;
            _tex_Add.transform.localRotation = Quaternion.identity;
            _tex_Add.transform.localScale = new Vector3(1, 1, 1);
            // Columns sit side by side along x, all starting at the top edge.
            _tex_Add.transform.localPosition = new Vector3(x, 0, 0);
            if (Skip)
            {
                _tex_Add.transform.localScale = new Vector3(0, 1, 1);
            }
            else
            {
                TweenScale _TWTScale = TweenScale.Begin(_tex_Add, Duration, new Vector3(0, 1, 1));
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
            tex1.color = sp.GetColor(col);
            tex2.color = sp.GetColor(col);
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
