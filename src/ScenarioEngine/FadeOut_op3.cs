/*
 * Lays 16-wide vertical strips that all grow from zero width to full width together, then stay in
 * place. OnAwake builds one template on a child layer. action clones it across 1040 units through
 * MakeCopy, starts the actor's wait unless skipping, and removes the template so only the clones
 * remain.
 */
using UnityEngine;

namespace ScenarioEngine
{
    public class FadeOut_op3 : FadeOutBase
    {
        [SerializeField]
        UISprite tex;

        /// <summary>
        /// Template for the strips. The color and depth tex holds when action runs are carried into
        /// each clone.
        /// </summary>
        GameObject texSample;

        [SerializeField]
        float[] speed;

        float twtTime = 0.1f;

        override protected void OnAwake()
        {
            Layer layer1 = Layer.CreateLayer<Layer>();
            layer1.gameObject.transform.parent = transform;
            tex = layer1.gameObject.AddComponent<UISprite>();
            Utility.AddWhiteAtlas(tex);
            tex.width = 16;
            tex.height = 1138;
            tex.pivot = UIWidget.Pivot.TopLeft;

            speed = new float[]{0.5f, 1f, 2f};

            texSample = tex.gameObject;
        }

        // Actionの処理
        override protected void action()
        {
            tex.depth = depth;

            // 1040 / 16 gives 65 strips at x 0 through 1024.
            for (int i = 0; i < 1040; i += tex.width)
            {
                 MakeCopy(i, twtTime);
            }

            if (!Skip)
            {
                mActor.StartWaitLoop(twtTime);
            }

            Destroy(texSample);
        }

        // コピー
        void MakeCopy(int x, float Duration)
        {
            GameObject _tex_Add = UnityEngine.Object.Instantiate(texSample);
            _tex_Add.transform.parent = transform;
            _tex_Add.transform.localRotation = Quaternion.identity;
            // Clones start at zero width even though the template is full size, so the tween has
            // something to grow from.
            _tex_Add.transform.localScale = new Vector3(0, 1, 1);
            _tex_Add.transform.localPosition = new Vector3(x, 0, 0);
            if (Skip)
            {
                // Skipping shows each strip at full width at once.
                _tex_Add.transform.localScale = new Vector3(1, 1, 1);
            }
            else
            {
                TweenScale _TWTScale = TweenScale.Begin(_tex_Add, Duration, new Vector3(1, 1, 1));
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
