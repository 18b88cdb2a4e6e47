/*
 * Base layer for one selectable choice item; it adds size and padding fields and two empty virtual
 * hooks for subclasses to fill.
 */
using UnityEngine;
namespace ScenarioEngine
{
	public class Selection : Layer
	{
		public float width;
		public float height;
		public Vector2 padding;

		public virtual void OnStartSelection(Layer parent, string text, Color color, System.Action callback, int maxSelection, int index)
		{
		}

		public virtual void OnEndSelection()
		{
		}

	}
}
