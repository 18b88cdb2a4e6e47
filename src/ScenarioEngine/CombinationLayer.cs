/*
 * A Layer that owns named child CombinationLayers, each created by AddNewChild on a new UITexture
 * widget under this GameObject and kept in the children dictionary. Lookups by name (GetChild,
 * GetChildTexture, SetChildPosition, HideChild, ShowChild) return null or do nothing for unknown
 * names. Depth range and visibility are worked out recursively over the children, and textureName
 * is only a label stored by SetTexture, separate from the texture actually shown.
 */
using System.Collections.Generic;
using UnityEngine;

namespace ScenarioEngine
{
    /// <summary>
    /// テクスチャが数枚必要となるLayer
    /// </summary>
    public class CombinationLayer : Layer
    {
        protected string _textureName;
        /// <summary>
        /// Keyed by the name given to AddNewChild, which also becomes the child's GameObject name;
        /// duplicates are rejected, so names stay unique.
        /// </summary>
        protected Dictionary<string, CombinationLayer> children = new Dictionary<string, CombinationLayer>();

        void Awake()
        {
            // Takes whatever UIWidget is on this GameObject; AddNewChild sets it explicitly to the
            // new texture for children.
            _widget = getComponent<UIWidget>();
        }
        /// <summary>
        /// 指定した文字のテクスチャを取得
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public UITexture GetChildTexture(string name)
        {
            if (children.ContainsKey(name) != true)
            {
                return null;
            }
            // Also null when the child's widget is not a UITexture.
            return children[name].widget as UITexture;
        }

        /// <summary>
        /// 指定した文字のテクスチャを取得
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public CombinationLayer GetChild(string name)
        {
            if (children.ContainsKey(name) != true)
            {
                return null;
            }
            return children[name];
        }

        /// <summary>
        /// 子の数を返す
        /// </summary>
        public int childCount
        {
            get { return children.Count; }
        }

        public List<CombinationLayer> GetChildLayers()
        {
            // A new list, so changing it leaves children untouched; order follows dictionary
            // enumeration.
            List<CombinationLayer> childList = new List<CombinationLayer>();
            foreach (var child in children)
            {
                childList.Add(child.Value);
            }
            return childList;
        }

        /// <summary>
        /// 深さを秒数する
        /// </summary>
        public override int GetDepthRange()
        {
            // One depth for this layer plus the ranges of all descendants: two leaf children give
            // 3, and a grandchild under one of them makes it 4.
            int range = 1;
            foreach (var child in children)
            {
                range += child.Value.GetDepthRange();
            }
            return range;
        }

        /// <summary>
        /// テクスチャの名前を取得
        /// </summary>
        public string textureName
        {
            get { return _textureName; }
        }

        /// <summary>
        /// UITextureを取得
        /// </summary>
        public UITexture uitex
        {
            get { return widget as UITexture; }
        }

        /// <summary>
        /// テクスチャ名を設定する
        /// </summary>
        /// <param name="textureName"></param>
        public void SetTexture(string textureName)
        {
            // Stores the name only; the displayed texture is unchanged.
            _textureName = textureName;
        }

        /// <summary>
        /// テクスチャ名とテクスチャを設定する
        /// </summary>
        /// <param name="textureName"></param>
        /// <param name="texture"></param>
        public void SetTexture(string textureName, Texture texture)
        {
            _textureName = textureName;
            // If widget is not a UITexture, uitex is null and this throws NullReferenceException.
            uitex.mainTexture = texture;
        }

        /// <summary>
        /// 自分自身または、子供にテクスチャが設定されていれば、表示されるということにする
        /// </summary>
        public override bool IsShow()
        {
            // An alpha of exactly 0 hides the whole subtree, whatever textures it has.
            if (alpha == 0)
            {
                return false;
            }

            if (childCount == 0)
            {
                if (uitex != null && uitex.mainTexture != null)
                {
                    return true;
                }

                return false;
            }

            // A non-leaf is shown when any child is shown or it has its own texture.
            bool isShow = false;
            foreach (var child in children)
            {
                if (child.Value.IsShow())
                {
                    isShow = true;
                    break;
                }
            }

            if (uitex != null && uitex.mainTexture != null || isShow)
            {
                return true;
            }

            return false;
        }
        /// <summary>
        /// 引数でnewName文のTextureLayerを作る
        /// </summary>
        /// <param name="newName"></param>
        public void AddNewChild(string name)
        {
            AddNewChild(name, Vector2.zero);
        }

        /// <summary>
        /// 引数でnewNameのTextureLayerを作る
        /// </summary>
        /// <param name="newName"></param>
        public void AddNewChild(string name, Vector2 position)
        {
            // Null or empty names are ignored without a message; duplicate names are logged and
            // ignored.
            if (string.IsNullOrEmpty(name))
            {
                return;
            }

            if (children.ContainsKey(name))
            {
                Debugger.Error(name + " is already exists in chldren.");
                return;
            }
            // AddWidget creates a child GameObject with a UITexture; the CombinationLayer added to
            // it lets that child hold children of its own.
            var tex = NGUITools.AddWidget<UITexture>(gameObject);
            var childLayer = tex.gameObject.AddComponent<CombinationLayer>();
            childLayer._widget = tex; 
            tex.pivot = UIWidget.Pivot.TopLeft;
            // Each child gets its own Material built from the texture's shader.
            tex.material = new Material(tex.shader);

            //親以外の深さ
            tex.depth = GetDepthRange() + _depth;
            childLayer.vec2 = position;
            tex.gameObject.name = name;

            AddChild(tex.gameObject);
            children.Add(name, childLayer);
        }

        /// <summary>
        /// 指定のテクスチャを引数で指定した場所に移動する
        /// デフォルトの表示場所は、(0、0)
        /// </summary>
        /// <param name="name"></param>
        /// <param name="position"></param>
        public void SetChildPosition(string name, Vector2 position)
        {
            if (children.ContainsKey(name) != true)
            {
                return;
            }

            children[name].vec2 = position;
        }

        /// <summary>
        /// 指定の子供を非表示にする。　※削除はしていない
        /// </summary>
        /// <param name="name"></param>
        public void HideChild(string name)
        {
            if (children.ContainsKey(name) != true)
            {
                return;
            }

            // Hidden through alpha only, so the child stays in children and still counts in
            // childCount and GetDepthRange.
            children[name].alpha = 0;
        }

        /// <summary>
        /// 指定の子供を表示する
        /// </summary>
        /// <param name="name"></param>
        public void ShowChild(string name)
        {
            if (children.ContainsKey(name) != true)
            {
                return;
            }

            children[name].alpha = 1;
        }
    }
}
