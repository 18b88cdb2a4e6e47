// Stand-in for NGUI (Tasharen's UI library for Unity): widgets (UIWidget, UILabel, UISprite, UITexture) and the atlas/font data holders.
using System;
using UnityEngine;

public class UIWidget : MonoBehaviour
{
	public enum Pivot { TopLeft, Top, Center, Bottom }

	public Color color = new Color(1f, 1f, 1f, 1f);
	public Pivot pivot = Pivot.Center;
	public int depth = 0;
	public int width = 100;
	public int height = 100;
	[SerializeField] protected Material assignedMaterial;

	public float alpha
	{
		get { return color.a; }
		set { Color c = color; c.a = value; color = c; }
	}

	public Material material { get { return assignedMaterial; } set { assignedMaterial = value; } }

	// NGUI rebuilds its draw calls here; the stand-in draws nothing, so there is nothing to rebuild.
	public void MarkAsChanged() { }
	public void ParentHasChanged() { }
	// No physics in the stand-in (Physics.Raycast hits nothing): the collider keeps its size.
	public void ResizeCollider() { }

	public virtual void MakePixelPerfect() { }
}

public class UILabel : UIWidget
{
	public enum Overflow { ShrinkContent, ClampContent, ResizeFreely }
	public enum Effect { None, Outline8 }

	[SerializeField] string shownText = "";
	[SerializeField] int emSize = 16;
	[SerializeField] Overflow overflow = Overflow.ShrinkContent;

	public FontStyle fontStyle;
	public Font trueTypeFont;
	public Effect effectStyle = Effect.None;
	public Color effectColor = new Color(0f, 0f, 0f, 1f);
	public Vector2 effectDistance = new Vector2(1f, 1f);

	public string text { get { return shownText; } set { shownText = value ?? ""; Resize(); } }
	public int fontSize { get { return emSize; } set { emSize = value; Resize(); } }
	public Overflow overflowMethod { get { return overflow; } set { overflow = value; Resize(); } }

	// Without glyph data every character counts as one em of fontSize.
	void Resize()
	{
		if (overflow != Overflow.ResizeFreely) return;
		string[] lines = shownText.Split('\n');
		int longest = 0;
		foreach (string line in lines) longest = Math.Max(longest, line.Length);
		width = Math.Max(2, longest * emSize);
		height = Math.Max(2, lines.Length * emSize);
	}
}

public class UISprite : UIWidget
{
	public UIAtlas atlas;
	public string spriteName;
}

public class UITexture : UIWidget
{
	[SerializeField] Texture shownTexture;

	public Texture mainTexture { get { return shownTexture; } set { shownTexture = value; } }

	public Shader shader { get { return assignedMaterial != null ? assignedMaterial.shader : null; } }

	public override void MakePixelPerfect()
	{
		if (shownTexture == null) return;
		width = shownTexture.width;
		height = shownTexture.height;
	}
}

// A sprite atlas asset: the project only keeps references to one.
public class UIAtlas : MonoBehaviour
{
}

// Bitmap font asset: the project only keeps a reference to one.
public class UIFont : MonoBehaviour
{
}
