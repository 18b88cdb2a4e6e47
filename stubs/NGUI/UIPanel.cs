// Stand-in for NGUI (Tasharen's UI library for Unity): UIPanel, UIRoot and UICamera.
using System.Collections.Generic;
using UnityEngine;

public class UIPanel : MonoBehaviour
{
	public static List<UIPanel> list = new List<UIPanel>();

	[SerializeField] float panelAlpha = 1f;

	public float alpha { get { return panelAlpha; } set { panelAlpha = Mathf.Clamp01(value); } }

	protected void OnEnable() { if (!list.Contains(this)) list.Add(this); }
	protected void OnDisable() { list.Remove(this); }

	// NGUI rebuilds the panel's draw calls; the stand-in draws nothing.
	public void Refresh() { }
}

public class UIRoot : MonoBehaviour
{
}

// Input state of the UI camera; the host sets the statics when it passes on a touch or click.
public class UICamera : MonoBehaviour
{
	public class MouseOrTouch
	{
		public Vector2 pos;
	}

	public static Camera currentCamera;
	public static Vector2 lastTouchPosition;
	public static MouseOrTouch currentTouch = new MouseOrTouch();

	public bool useTouch = true;
	public bool useMouse = true;
}
