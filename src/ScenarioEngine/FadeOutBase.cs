/*
 * Drives the fade-out effects: each subclass shows its cover once, and only after color, speed and
 * depth have all been supplied. SetColor, SetSpeed and SetDepth each store their value through a
 * virtual hook, raise a flag and try to run. Start and Update retry every frame, and bFinish keeps
 * action to at most one run. InitParam must come before SetColor, since it creates sp, which the
 * subclasses' setColor reads.
 */
using System;
using UnityEngine;

namespace ScenarioEngine
{
    public class FadeOutBase : MonoBehaviour
    {
        protected ScriptsParameter sp = null;

        protected Actor mActor = null;

        protected bool bCol = false;

        protected bool bSpd = false;

        protected bool bDpt = false;

        protected bool bFinish = false;

        protected bool Skip = false;

        /// <summary>
        /// Default sizes the subclasses use when placing their cover. With these values, -(Width -
        /// 640) / 2 is -40 and (Height - 960) / 2 is 89.
        /// </summary>
        protected int Width = 720;
        protected int Height = 1138;
        protected int depth = 110;

        // ライフサイクルイベント
        void Awake()
        {
            OnAwake();
        }

        virtual protected void OnAwake()
        {
        }
        void Start()
        {
            Action();
        }

        void Update()
        {

            Action();
        }

        void Action()
        {
            if (bCol == true && bSpd == true && bDpt == true && bFinish == false)
            {
                action();

                bFinish = true;
            }
        }

        virtual protected void action()
        {
        }

        public void InitParam(Actor act, int width, int height, bool bSkip)
        {

            Skip = bSkip;
            mActor = act;
            if (sp == null)
                sp = new ScriptsParameter();

            initParam(act);
        }

        virtual protected void initParam(Actor act)
        {
        }

        public void SetColor(ScriptsParameter.Col col)
        {
            setColor(col);
            bCol = true;

            Action();
        }

        virtual protected void setColor(ScriptsParameter.Col col)
        {
        }

        public void SetSpeed(int idx)
        {
            setSpeed(idx);
            bSpd = true;

            Action();
        }

        virtual protected void setSpeed(int idx)
        {
        }

        public void SetDepth(int dpt)
        {
            this.depth = dpt;
            bDpt = true;

            Action();
        }
    }
}
