/*
 * Wraps a GameObject as a scene layer with a layer type, a group name and a draw depth, and caches
 * its LayerAnimator and UIWidget components on first use. Depth goes to the layer's cached widget
 * and to every UIWidget found under it, numbered upward from the layer's depth, so each layer
 * takes a band of depths. The ordering methods get every layer in this layer's Group from
 * LayerManager, sort them by depth, and then swap or reassign depths within that group only. Child
 * methods reparent GameObjects and keep their local pose, and static helpers create and destroy
 * layers.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Obnedor.UniLib;




namespace ScenarioEngine
{
	public class Layer : BaseComponent
	{

		private Setting.LayerType _type;

        public void SetLayerType(Setting.LayerType type)
		{
			this._type = type;
		}

		public Setting.LayerType GetLayerType()
		{
			return this._type;
		}

		/// <summary>
		/// Group name passed to LayerManager.GetLayersInGroup to find the layers this one is
		/// ordered against; set through SetGroup or by subclasses.
		/// </summary>
		public string Group
		{
			get;
			protected set;
		}

		public void SetGroup(string group)
		{
			this.Group = group;
		}


		protected LayerAnimator _animator;
		/// <summary>
		/// Looked up on the first read and cached in _animator; widget below works the same way.
		/// </summary>
		public LayerAnimator animator
		{
			get
			{
				if (this._animator == null) {
					this._animator = this.getComponent<LayerAnimator>();
				}
				return this._animator;
			}
		}

		protected UIWidget _widget;
		public UIWidget widget
		{
			get
			{
				if (this._widget == null) {
					this._widget = this.getComponent<UIWidget>();
				}
				return this._widget;
			}
		}

		/// <summary>
		/// Reads and writes the alpha of the cached widget, so it relies on the layer having a
		/// UIWidget.
		/// </summary>
		public virtual float alpha
		{
			get
			{
				return this.widget.alpha;
			}
			set
			{
				this.widget.alpha = value;
			}
		}

		protected int _depth;

		/// <summary>
		/// The setter goes through SetDepth, which also renumbers child widgets, so overriding
		/// SetDepth changes this setter too.
		/// </summary>
		public virtual int depth
		{
			get
			{
				return this._depth;
			}
			set
			{
				this.SetDepth(value);
			}
		}

		/// <summary>
		/// Applies the stored depth again, so widgets added under the layer since the last call get
		/// numbered too.
		/// </summary>
		public void UpdateDepth()
		{
			this.SetDepth(this._depth);
		}

		public virtual void SetDepth(int depth)
		{
			this._depth = depth;
			// Uses the field rather than the widget property, so no lookup happens here.
			if (this._widget != null) {
				this._widget.depth = depth;
			}
			// GetComponentsInChildren also returns components on this GameObject. Widgets are
			// numbered in the order returned: with depth 10 and three widgets they get 11, 12 and
			// 13.
			var children = this.GetComponentsInChildren<UIWidget>();
			if (children == null || children.Length == 0) {
				return;
			}
			var d = 1;
			foreach (UIWidget child in children) {
				child.depth = depth + d;
				d++;
			}
		}

		/// <summary>
		/// Number of depth slots the layer uses: one for the layer plus one per UIWidget that
		/// SetDepth numbers. SetDepthSort uses it to space layers apart.
		/// </summary>
		public virtual int GetDepthRange()
		{
			var children = this.GetComponentsInChildren<UIWidget>();
			if (children == null) {
				return 1;
			}
			return children.Length + 1;
		}

		/// <summary>
		/// Returns false when the layer's alpha is exactly zero. Otherwise it returns true only if
		/// some UIWidget under it with non-zero alpha is a UITexture with a mainTexture, so labels
		/// or sprites alone never count as shown.
		/// </summary>
		public virtual bool IsShow()
		{
			if (this.alpha == 0.0F) {
				return false;
			}
			bool isShow = false;
			if (trans.childCount > 0)
			{
				UIWidget[] childWidgets = this.GetComponentsInChildren<UIWidget>();
				if (childWidgets != null && childWidgets.Length > 0)
				{
					foreach (var child in childWidgets)
					{
						if (child.alpha == 0.0F)
						{
							continue;
						}
						var uiTexture = child as UITexture;
						if (uiTexture != null && uiTexture.mainTexture != null)
						{
							isShow = true;
							break;
						}
					}
				}
			}
			return isShow;
		}
		
		public void AddChild(GameObject child)
		{
			// Local position, rotation and scale are saved before reparenting and restored
			// afterwards, so the child keeps its local pose relative to this layer instead of its
			// old world pose.
			var transform = child.transform;
			var localPosition = transform.localPosition;
			var localRotation = transform.localRotation;
			var localScale = transform.localScale;
			ObnedorTools.ChangeLayer(child, this.gameObject.layer);
			child.transform.parent = this.transform;
			transform.localPosition = localPosition;
			transform.localRotation = localRotation;
			transform.localScale = localScale;
			// After the move, widgets on the child and below are notified through
			// ParentHasChanged.
			var widgets = child.GetComponents<UIWidget>();
			if (widgets != null && widgets.Length > 0)
			{
				foreach (var widget in widgets)
				{
					widget.ParentHasChanged();
				}
			}
			widgets = child.GetComponentsInChildren<UIWidget>();
			if (widgets != null && widgets.Length > 0)
			{
				foreach (var widget in widgets)
				{
					widget.ParentHasChanged();
				}
			}
		}

		/// <summary>
		/// Gives a null-equal result when that child has no Layer component; an index out of range
		/// throws from Transform.GetChild.
		/// </summary>
		public Layer GetChild(int index)
		{
			return this.trans.GetChild(index).GetComponent<Layer>();
		}

		/// <summary>
		/// Looks at direct children only and skips those without a Layer component, so the count
		/// can be lower than childCount.
		/// </summary>
		public virtual List<Layer> GetChildren()
		{
			var childs = new List<Layer>();
			for (var i = 0; i < this.transform.childCount; i++)
			{
				var child = this.transform.GetChild(i).GetComponent<Layer>();
				if (child != null)
				{
					childs.Add(child);
				}
			}
			return childs;
		}

		public virtual void AddChild(Layer child)
		{
			this.AddChild(child.gameObject);
		}

		/// <summary>
		/// Destroys the GameObject instead of detaching it; Unity finishes the destruction at the
		/// end of the frame.
		/// </summary>
		public virtual void RemoveChild(GameObject child)
		{
			GameObject.Destroy(child);
		}

		public virtual void RemoveChild(Layer child)
		{
			this.RemoveChild(child.gameObject);
		}

		public virtual void DetachChild(GameObject child)
		{
			child.transform.parent = null;
		}

		public virtual void DetachChild(Layer child)
		{
			this.DetachChild(child.gameObject);
		}

		public virtual void RemoveAllChildren()
		{
			// Destroy is deferred, so childCount does not shrink during the loop and a forward
			// index reaches every child.
			for (var i = 0; i < this.transform.childCount; i++)
			{
				GameObject.Destroy(this.transform.GetChild(i).gameObject);
			}
		}

		public virtual void DetachAllChildren(bool isDetach)
		{
			// Runs backwards because clearing parent removes the child from this transform at
			// once, which shifts later indices.
			for (var i = this.transform.childCount - 1; i >= 0; i--)
			{
				this.transform.GetChild(i).parent = null;
			}
		}

		public void SetForeground()
		{
			var list = LayerManager.GetLayersInGroup(this.Group);
			if (list.Count <= 1)
			{
				return;
			}
			// Ascending order, so _SetForeground moves this layer to the highest depth in the
			// group.
			list.Sort(delegate(Layer A, Layer B) {
				return A.depth - B.depth;
			});
			this._SetForeground(list);
		}

		public void SetBackmost()
		{
			var layers = LayerManager.GetLayersInGroup(this.Group);
			if (layers.Count <= 1)
			{
				return;
			}
			// Descending order makes the same rotation move this layer to the lowest depth in the
			// group.
			layers.Sort(delegate(Layer A, Layer B) {
				return B.depth - A.depth;
			});
			this._SetForeground(layers);
		}

		/// <summary>
		/// Rotates depths: each layer after this one in the list takes the depth of the layer
		/// before it, and this layer takes the last freed depth. With 10 (this), 20 and 30 in
		/// ascending order, the others become 10 and 20 and this layer 30.
		/// </summary>
		protected void _SetForeground(List<Layer> list)
		{
			var toSet = false;
			var depth = this._depth;
			foreach (Layer layer in list)
			{
				if (!toSet && layer.Equals(this))
				{
					toSet = true;
					continue;
				}
				if (toSet)
				{
					var curdpth = layer.depth;
					layer.depth = depth;
					depth = curdpth;
				}
			}
			this.SetDepth(depth);
		}

		public void SetFront()
		{
			var layers = LayerManager.GetLayersInGroup(this.Group);
			if (layers.Count <= 1)
			{
				return;
			}
			layers.Sort(delegate(Layer A, Layer B) {
				return A.depth - B.depth;
			});
			this._SetFront(layers);
		}

		public void SetRear()
		{
			var list = LayerManager.GetLayersInGroup(this.Group);
			if (list.Count <= 1)
			{
				return;
			}
			list.Sort(delegate(Layer A, Layer B) {
				return B.depth - A.depth;
			});
			this._SetFront(list);
		}

		/// <summary>
		/// Swaps depth with the next layer in the list only. With this at 10 and the next at 20,
		/// they end at 20 and 10. If this layer is last, its own depth is applied again unchanged.
		/// </summary>
		protected void _SetFront(List<Layer> list)
		{
			var toSet = false;
			var depth = this._depth;
			foreach (Layer layer in list)
			{
				if (!toSet && layer.Equals(this))
				{
					toSet = true;
					continue;
				}
				if (toSet)
				{
					var curdpth = layer.depth;
					layer.depth = depth;
					depth = curdpth;
					break;
				}
			}
			this.SetDepth(depth);
		}


		/// <summary>
		/// Puts this layer at position order among the shown layers of its group and renumbers all
		/// of them, starting from the group's lowest depth.
		/// </summary>
		public virtual void SetDepthSort(int order, int padding = 10)
		{
			var list = LayerManager.GetLayersInGroup(this.Group);
			if (list.Count <= 1)
			{
				return;
			}
			foreach (var l in list.ToArray())
			{
				// CombinationLayer instances that are not shown are left out of the ordering and
				// keep their current depth.
				var combination = l as CombinationLayer;
				if (combination && !combination.IsShow())
				{
					list.Remove(l);
				}
			}
			if (list.Count <= 1)
			{
				return;
			}
			list.Sort(delegate(Layer A, Layer B) {
				return A.depth - B.depth;
			});
			var startdepth = list[0].depth;
			// order is clamped to 0..Count-1, so values out of range put the layer first or last.
			if (order <= 0)
			{
				order = 0;
			}
			if (order >= list.Count)
			{
				order = list.Count - 1;
			}
			list.Remove(this);
			list.Insert(order, this);
			// Each layer starts after the previous layer's band plus padding: a layer at 10 with a
			// range of 3 and padding 10 puts the next layer at 23.
			foreach (Layer layer in list)
			{
				layer.depth = startdepth;
				startdepth += layer.GetDepthRange() + padding;
			}
		}

		/// <summary>
		/// Needs a parent transform. It gives a null-equal result when the parent has no Layer
		/// component.
		/// </summary>
		public Layer GetParentLayer()
		{
			return this.gameObject.transform.parent.gameObject.GetComponent<Layer>();
		}

		public static void Destroy(Layer layer)
		{
			GameObject.Destroy(layer.gameObject);
		}

		/// <summary>
		/// Creates an unparented GameObject with the given name and adds a T component to it.
		/// </summary>
		public static T CreateLayer<T>(string name) where T : Layer
		{
			var g = new GameObject(name);
			return g.AddComponent<T>();
		}

		public static T CreateLayer<T>() where T : Layer
		{
			return CreateLayer<T>("Layer");
		}
	}
}
