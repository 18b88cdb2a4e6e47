/*
 * Base for one cursor in a cursor layer; both animation hooks are empty virtual methods for
 * subclasses.
 */
using UnityEngine;

namespace ScenarioEngine
{
    /// <summary>
    /// カーソルレイヤーに表示する一個のカーソル
    /// </summary>
    public class Cursor : Layer
    {
        public virtual void OnStartAnimation()
        {
        }

        public virtual void OnEndAnimation()
        {
        }
    }
}
