/*
 * Cursor deactivated on Awake; animation start copies the parent layer's depth to its sprite and
 * activates, end deactivates.
 */
using UnityEngine;

public class LineCursor : ScenarioEngine.Cursor
{
	[SerializeField] private UISprite sprite;

	void Awake()
    {
		Deactivate();
	}

	public override void OnStartAnimation()
	{
		sprite.depth = GetParentLayer().depth;
		Activate();
	}

	public override void OnEndAnimation()
	{
		Deactivate();
	}
}
