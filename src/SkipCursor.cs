/*
 * Scenario cursor that becomes visible while its animation runs and is hidden when the animation
 * ends.
 */
using UnityEngine;

public class SkipCursor : ScenarioEngine.Cursor
{
	[SerializeField] UITexture texture;

	public override void OnStartAnimation()
	{
		// The parent layer's z is negated, so a layer with a larger z gives the texture a lower
		// NGUI depth.
		texture.depth = -(int)GetParentLayer().z;
		Activate();
	}

	public override void OnEndAnimation() {
		Deactivate();
	}
}
