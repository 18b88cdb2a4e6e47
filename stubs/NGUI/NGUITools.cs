// Stand-in for NGUI (Tasharen's UI library for Unity): NGUITools helpers.
using UnityEngine;

public static class NGUITools
{
	public static GameObject AddChild(GameObject parent)
	{
		return Place(new GameObject(), parent);
	}

	public static GameObject AddChild(GameObject parent, GameObject prefab)
	{
		return Place(Object.Instantiate(prefab), parent);
	}

	static GameObject Place(GameObject go, GameObject parent)
	{
		if (go != null && parent != null)
		{
			Transform t = go.transform;
			t.parent = parent.transform;
			t.localPosition = Vector3.zero;
			t.localRotation = Quaternion.identity;
			t.localScale = Vector3.one;
			go.layer = parent.layer;
		}
		return go;
	}

	public static T AddChild<T>(GameObject parent) where T : Component
	{
		GameObject go = AddChild(parent);
		// NGUI drops the UI prefix from every widget's name (UISprite gives "Sprite"). This stub
		// does so for UITexture alone.
		go.name = typeof(T) == typeof(UITexture) ? "Texture" : typeof(T).Name;	// effects find a layer's picture as "Texture"
		return go.AddComponent<T>();
	}

	// A new child object with a widget drawn above the widgets already under the parent.
	public static T AddWidget<T>(GameObject go) where T : UIWidget
	{
		int depth = -1;
		foreach (UIWidget w in go.GetComponentsInChildren<UIWidget>(true))
			if (w.depth > depth) depth = w.depth;
		T widget = AddChild<T>(go);
		widget.depth = depth + 1;
		return widget;
	}

	public static UISprite AddSprite(GameObject go, UIAtlas atlas, string spriteName)
	{
		UISprite sprite = AddWidget<UISprite>(go);
		sprite.atlas = atlas;
		sprite.spriteName = spriteName;
		return sprite;
	}

	public static void Destroy(Object obj)
	{
		if (obj == null) return;
		GameObject go = obj as GameObject;
		if (go != null) go.transform.parent = null;
		Object.Destroy(obj);
	}

	public static bool IsChild(Transform parent, Transform child)
	{
		if (parent == null || child == null) return false;
		for (Transform t = child; t != null; t = t.parent)
			if (t == parent) return true;
		return false;
	}

	public static void SetLayer(GameObject go, int layer)
	{
		go.layer = layer;
		Transform t = go.transform;
		for (int i = 0; i < t.childCount; i++) SetLayer(t.GetChild(i).gameObject, layer);
	}

	// NGUI re-finds the panels of the widgets below; the stand-in keeps no such link.
	public static void MarkParentAsChanged(GameObject go) { }
}
