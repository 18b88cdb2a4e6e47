// Stand-in for NGUI (Tasharen's UI library for Unity): UIGrid, UIScrollView, UIDragScrollView, UIPopupList, UISlider, UIEventTrigger, UILocalize, UIInput.
using System.Collections.Generic;
using UnityEngine;

// Lays its children out in one row, a cell's width apart.
public class UIGrid : MonoBehaviour
{
	public float cellWidth = 200f;

	public void Reposition()
	{
		Transform t = transform;
		for (int i = 0; i < t.childCount; i++)
		{
			Transform child = t.GetChild(i);
			child.localPosition = new Vector3(cellWidth * i, 0f, child.localPosition.z);
		}
	}
}

public class UIScrollView : MonoBehaviour
{
	// The stand-in has no scroll bars to update.
	public void UpdateScrollbars() { }
}

public class UIDragScrollView : MonoBehaviour
{
	public UIScrollView scrollView;
}

// A list's new selection and a slider's new value run their onChange list.
public class UIPopupList : MonoBehaviour
{
	public List<string> items = new List<string>();
	public List<EventDelegate> onChange = new List<EventDelegate>();
	[SerializeField] string current;

	public string value { get { return current; } set { if (current != value) { current = value; EventDelegate.Execute(onChange); } } }
}

public class UISlider : MonoBehaviour
{
	[SerializeField] float current = 1f;
	public List<EventDelegate> onChange = new List<EventDelegate>();

	public float value { get { return current; } set { if (current != Mathf.Clamp01(value)) { current = Mathf.Clamp01(value); EventDelegate.Execute(onChange); } } }
}

// Runs its onClick list when the object is clicked (the host sends it "OnClick").
public class UIEventTrigger : MonoBehaviour
{
	public List<EventDelegate> onClick = new List<EventDelegate>();

	public void OnClick() { EventDelegate.Execute(onClick); }
}

// Puts the localized text of its key on the label of its object.
public class UILocalize : MonoBehaviour
{
	public string key;

	bool ready = false;

	protected void Start() { ready = true; OnLocalize(); }
	protected void OnEnable() { if (ready) OnLocalize(); }

	void OnLocalize()
	{
		UILabel label = GetComponent<UILabel>();
		// With an empty key nothing changes here, while NGUI's UILocalize takes the label's text
		// as the key.
		if (label != null && !string.IsNullOrEmpty(key)) label.text = Localization.Get(key);
	}
}

public class UIInput : MonoBehaviour
{
	public string value = "";
}
