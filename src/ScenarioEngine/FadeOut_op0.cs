/*
 * Fades a solid sprite from transparent to opaque and leaves it in place afterwards. The sprite is
 * built transparent in OnAwake and setColor keeps alpha at 0, so only action makes it visible. It
 * does so either instantly or through an alpha tween whose length comes from the speed table.
 */
using UnityEngine;

namespace ScenarioEngine
{
    public class FadeOut_op0 : FadeOutBase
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

            // Index 0 gives zero seconds, which action treats as an instant switch to opaque.
            speed = new float[] { 0f, 0.5f, 1f };

            Layer layer1 = gameObject.AddComponent<Layer>();
            layer1.x = -40;
            layer1.y = 84;
            Color color = tex.color;
            tex.color = new Color(color.r, color.g, color.b, 0);

        }

        // Actionの処理
        override protected void action()
        {
            tex.depth = depth;

            if (Skip)
            {
                tex.alpha = 1;
                return;
            }

            // A zero duration skips both the tween and the actor wait, the same way Skip does.
            if (twtTime <= 0.0f)
            {
                tex.alpha = 1;
                return;
            }

            tw = TweenAlpha.Begin(gameObject, twtTime, 1);
            tw.ignoreTimeScale = false;
            mActor.StartWaitLoop(twtTime);
        }

        // 初期化パラメータの設定
        override protected void initParam(Actor act)
        {
            // With the base defaults this places the sprite at (-40, 89, 0).
            transform.localPosition = new Vector3(-(Width - 640) / 2, (Height - 960) / 2, 0);
        }

        // 色を反映
        override protected void setColor(ScriptsParameter.Col col)
        {
            Color color = sp.GetColor(col);
            tex.color = new Color(color.r, color.g, color.b, 0);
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
