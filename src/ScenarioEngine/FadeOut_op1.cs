/*
 * Grows a solid opaque sprite sideways from zero width to full size and leaves it there. initParam
 * sets the starting position and collapsed scale, setColor forces full alpha, and setSpeed picks a
 * duration of 1, 2 or 4 seconds. action either snaps to full scale when skipping, or tweens there
 * and hands the duration to the actor's wait.
 */
using UnityEngine;

namespace ScenarioEngine
{
    public class FadeOut_op1 : FadeOutBase
    {
        [SerializeField]
        UISprite tex;

        [SerializeField]
        float[] speed;

        UITweener tw;

        float twtTime = 0.1f;
        override protected void OnAwake()
        {
            tex = gameObject.AddComponent<UISprite>();
            Utility.AddWhiteAtlas(tex);
            tex.width = 1040;
            tex.height = 1138;
            tex.pivot = UIWidget.Pivot.TopLeft;

            speed = new float[]{1f, 2f, 4f};
        }

        // Actionの処理
        override protected void action()
        {
            tex.depth = depth;

            if (Skip)
            {
                transform.localScale = new Vector3(1, 1, 1);
                return;
            }

            tw = TweenScale.Begin(gameObject, twtTime, new Vector3(1, 1, 1));
            tw.ignoreTimeScale = false;

            mActor.StartWaitLoop(twtTime);
        }

        // 初期化パラメータの設定
        override protected void initParam(Actor act)
        {
            transform.localPosition = new Vector3(-40, (Height - 960) / 2, 0);
            // Starting at x scale 0 with a TopLeft pivot, the sprite grows rightward from x -40.
            transform.localScale = new Vector3(0, 1, 1);
        }

        // 色を反映
        override protected void setColor(ScriptsParameter.Col col)
        {
            Color color = sp.GetColor(col);
            tex.color = new Color(color.r, color.g, color.b, 1);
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
