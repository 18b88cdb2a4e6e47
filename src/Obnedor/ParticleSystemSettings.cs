/*
 * Applies the serialized renderQueue value to a material once, at Start. The NGUI UIWidget's
 * material is used when a widget is present; otherwise the object's Renderer material is used.
 */
using UnityEngine;

namespace Obnedor
{
    public sealed class ParticleSystemSettings : MonoBehaviour
    {
        [SerializeField]
        private int renderQueue = 0;

        //--------------------------------------------------------------------------------
        /// <summary>
        /// 初期化処理
        /// </summary>
        //--------------------------------------------------------------------------------
        private void Start()
        {
            UIWidget widget = GetComponent<UIWidget>();
            if (widget != null)
            {
                // The widget path is taken first, so the Renderer branch runs only when no
                // UIWidget is present.
                widget.material.renderQueue = this.renderQueue;
            }
            //Mesh Renderer はMaterialを公開すると戻らなくなるので注意
            else
            {
                Renderer r = GetComponent<Renderer>();
                // This branch expects a Renderer on the object, since GetComponent returns null
                // when there is none.
                r.material.renderQueue = this.renderQueue;
            }
        }
    }
}
