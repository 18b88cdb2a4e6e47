/*
 * Lays a solid sprite over the scene and collapses it sideways to reveal what lies behind, then
 * destroys itself. OnAwake builds the sprite and the speed table, initParam mirrors and places it,
 * and setColor and setSpeed supply the color and duration. action either jumps straight to the
 * collapsed state when Skip is set, or runs the scale tween and schedules removal after the same
 * duration.
 */
using UnityEngine;

namespace ScenarioEngine
{
    public class FadeIn_op1 : FadeInBase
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
            tex.pivot = UIWidget.Pivot.TopLeft;
            tex.width = 1040;
            tex.height = 1138;

            speed = new float[]{1f, 2f, 4f};
        }

        // Actionの処理
        override protected void action()
        {
            tex.depth = depth;

            if (Skip)
            {
                transform.localScale = new Vector3(0, 1, 1);
                Destroy(gameObject);
                return;
            }

            TweenScale tween = TweenScale.Begin(gameObject, twtTime, new Vector3(0, 1, 1));
            tween.ignoreTimeScale = false;

            mActor.StartWaitLoop(twtTime);

            // ディレイ開始
            Utility.DelayUpdate(twtTime, () =>
            {
                Destroy(gameObject);
            });
        }

        // 初期化パラメータの設定
        override protected void initParam(Actor act)
        {
            // An x scale of -1 mirrors the TopLeft pivot, so the sprite spans leftward from x 1000
            // and the tween to x scale 0 shrinks it toward that edge.
            transform.localPosition = new Vector3(1000, (Height - 960) / 2, transform.localPosition.z);
            transform.localScale = new Vector3(-1, 1, 1);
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
