/*
 * Common base for gallery menus. Subclasses fill menuButtons in an Initialize overload and wire
 * each button's tap to OnMenuButton. OnMenuButton pairs the tapped button's parameter with
 * onSelectedParameter and passes both to onSelected. Show, Hide and the alpha tweens control
 * visibility through the object's UIWidget.
 */
using System.Collections.Generic;
using UnityEngine;

public abstract class GalleryMenuViewBase : MonoBehaviour {
	[SerializeField]
	protected GameObject menuButtonBase;
	[SerializeField]
	protected float menuButtonPadding = 48.0f;
	[SerializeField]
	protected float menuMaxHeight = 960.0f;

	private UIWidget _widget;
	private Transform _trans;

	public GalleryButtonFrame.OnTapDelegate	onSelected;
	public object							onSelectedParameter;

	protected List<GalleryButtonFrame>	menuButtons = new List<GalleryButtonFrame>();

	public UIWidget widget {
		get {
			if (_widget == null) { _widget = GetComponent<UIWidget>(); }
			return _widget;
		}
	}

	public float alpha {
		get {
			if (widget == null) { return 1.0f; }
			return widget.alpha;
		}
		set {
			if (widget != null) { widget.alpha = value; }
		}
	}

	public Transform trans {
		get {
			if (_trans == null) {
				_trans = transform;
			}
			return _trans;
		}
	}

	public int length {
		get {
			if (menuButtons == null) { return 0; }

			return menuButtons.Count;
		}
	}

	public virtual void Initialize( ) { }
	public virtual void Initialize( string[] labelList, int listno ) { }
	public virtual void Initialize( Texture[] texList, string[] lockList, int listno ) { }

	/// <summary>
	/// Up to three buttons use the fixed padding; beyond that the gaps are spread so the buttons
	/// fit menuMaxHeight. For example, 5 buttons of height 200 give (960 - 4*200)/4 = 40, while 7
	/// give a negative value and fall back to 48.
	/// </summary>
	protected float GetMenuButtonPadding( int length, float buttonHeight ) {

		if (length <= 3) { return menuButtonPadding; }

		var v = (menuMaxHeight - (length - 1) * buttonHeight) / (length - 1);

		if (v > 0.0f) { return v; }

		return menuButtonPadding;
	}

	protected virtual void OnMenuButton( object param ) {
		if (onSelected == null) { return; }

		// The receiver gets object[] { onSelectedParameter, param }, so it can tell which menu and
		// which button were tapped.
		onSelected(new object[] { onSelectedParameter, param });
	}

	public void Show() {

		gameObject.SetActive(true);
		alpha = 1.0f;
	}

	public void Hide() {

		alpha = 0.0f;
		gameObject.SetActive(false);
	}

	/// <summary>
	/// Starts from alpha 0 and tweens to 1 under scaled time. If onFinished is given, it is hooked
	/// to the tween's finish through EventDelegate.Set, which replaces any earlier finish handlers.
	/// </summary>
	public void FadeIn(float duration = 0.35f, System.Action onFinished = null) {

		gameObject.SetActive(true);
		alpha = 0.0f;
		var tween = TweenAlpha.Begin(gameObject, duration, 1.0f);
		tween.ignoreTimeScale = false;
		if (onFinished != null) {
			EventDelegate.Set(
					tween.onFinished,
					LambdaCallback.Create( gameObject, () => { onFinished(); onFinished = null; }, true ).Exec );
		}
	}

	public void FadeOut(float duration = 0.35f, System.Action onFinished = null) {

		gameObject.SetActive(true);
		alpha = 1.0f;
		var tween = TweenAlpha.Begin(gameObject, duration, 0.0f);
		tween.ignoreTimeScale = false;
		if (onFinished != null) {
			EventDelegate.Set(
					tween.onFinished,
					LambdaCallback.Create( gameObject, () => { onFinished(); onFinished = null; }, true ).Exec );
		}
	}

	public void SetDisable(string[] list) {

		if (list.Length != menuButtons.Count) { return; }
	}

	public bool IsEnable(int index) {

		if (index >= menuButtons.Count) { return false; }

		return menuButtons[index].isEnable;
	}
}
