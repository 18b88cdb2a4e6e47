/*
 * On animation start, sets texture depth to the negated parent-layer z and activates; deactivates
 * at end.
 */
using UnityEngine;

public class GameMenuButton : ScenarioEngine.Cursor
{
	[SerializeField] private UITexture texture;

	public override void OnStartAnimation()
	{
		texture.depth = -(int)GetParentLayer().z;
		Activate();
	}

	public override void OnEndAnimation()
	{
		Deactivate();
	}
}
