/*
 * Shows a gallery entry with a title, two body texts and an image, and switches between a locked
 * display and an unlocked one with a download button according to a lock flag. SetUp stores the
 * static instance, caches tweens and keeps child colliders off until the open animation finishes.
 * The arrows hand the current index and view to caller callbacks packed in an object array. Change
 * swaps all content at once without animation, and the download button passes the stored URL on.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// ギャラリーポップアップ.
/// </summary>
public class GalleryPopup : AliceBasePopup {
	public enum ViewType{
		Comment = 0,
		ImageView,
	}

	/// <summary>
	/// Set in SetUp and cleared only when a close is actually allowed.
	/// </summary>
	public static GalleryPopup popup = null;
	private ViewType view;
	private string title{
		get{ return titleA.text; }
		set{ titleA.text = value; }
	}
	private string body{
		get{ return bodyA.text; }
		set{ bodyA.text = value; }
	}
	/// <summary>
	/// Backed by a separate label that holds the opentext argument.
	/// </summary>
	private string bodyb{
		get{ return bodyB.text; }
		set{ bodyB.text = value; }
	}

	[SerializeField] private UIWidget rootWidget;
	[SerializeField] private TweenAlpha ta;

	[SerializeField] private UIWidget viewA;
	private TweenAlpha viewATA;

	[SerializeField] private UILabel titleA;
	[SerializeField] private UILabel bodyA;
	private TweenAlpha bodyATA;
	[SerializeField] private UILabel bodyB;
	private TweenAlpha bodyBTA;
	[SerializeField] private UITexture characterImage;

	[SerializeField] private UIWidget leftArrowWidget;
	[SerializeField] private UIWidget rightArrowWidget;
	[SerializeField] private TweenPosition leftArrowTP;
	[SerializeField] private TweenPosition rightArrowTP;

	[SerializeField] private UnityEngine.GameObject lockobject;
	[SerializeField] private UnityEngine.GameObject unlockobject;
	[SerializeField] private UnityEngine.GameObject DownLoadButtonobject;


	private GalleryButtonFrame.OnTapDelegate onLeftArrowTap;
	private GalleryButtonFrame.OnTapDelegate onRightArrowTap;
	private int index;

	private Collider[] cols;

	[SerializeField] private bool crossFadeViewChange = true;

	private bool closeEnabled = true;
	private bool touchEnable = true;

	/// <summary>
	/// Replaced by SetUp and Change; OnDownloadButton sends whatever value was stored last.
	/// </summary>
	string wallpaperurl = string.Empty;


	public void SetUp(int index, string url, string titlename, string text, string opentext, string lockmode, Texture texture, GalleryButtonFrame.OnTapDelegate onLeftArrowTap, GalleryButtonFrame.OnTapDelegate onRightArrowTap){
		popup = this;

		this.index = index;
		this.title = titlename;
		this.body = text;
		this.bodyb = opentext;
		// Only the exact string "1" counts as locked; any other value, including empty, shows the
		// unlocked objects, and a null lockmode throws because Equals is called on it.
		if(lockmode.Equals("1")){
			lockobject.SetActive (true);
			unlockobject.SetActive (false);
			DownLoadButtonobject.SetActive (false);
		}
		else{
			lockobject.SetActive (false);
			unlockobject.SetActive (true);
			DownLoadButtonobject.SetActive (true);
		}


		changeCharacterImageImmediate(texture);
		this.onLeftArrowTap = onLeftArrowTap;
		this.onRightArrowTap = onRightArrowTap;

		bodyATA = bodyA.GetComponent<TweenAlpha>();
		// viewATA is the tween crossFade plays; bodyATA is placed at its end state just below.
		viewATA = viewA.GetComponent<TweenAlpha>();

		wallpaperurl = url;

		bodyATA.tweenFactor = 1f;

		cols = GetComponentsInChildren<Collider>();
		// Input stays off until OnOpenFinish; the handler is added with +=, so repeated SetUp
		// calls stack handlers.
		TouchOff();
		this.OnOpenFinish += () => {
			TouchOn();
		};

	}

	private void TouchOn(){
		TouchChange(true);
	}

	private void TouchOff(){
		TouchChange(false);
	}

	private void TouchChange(bool enable){
		// The flag is updated even with no colliders, so the arrow and close handlers still check
		// it.
		touchEnable = enable;

		if(cols == null || cols.Length == 0) return;
		foreach(var col in cols){
			col.enabled = enable;
		}
	}

	public void Change(int index, string url ,string titlename, string text, string opentext, string lockmode, Texture texture){
		this.index = index;

		// TouchOff and TouchOn wrap synchronous work, so input is already enabled again when
		// Change returns.
		TouchOff();

		this.title = titlename;
			this.body = text;
		this.bodyb = opentext;
			changeCharacterImageImmediate(texture);
		wallpaperurl = url;

		if(lockmode.Equals("1")){
			lockobject.SetActive (true);
			unlockobject.SetActive (false);
			DownLoadButtonobject.SetActive (false);
		}
		else{
			lockobject.SetActive (false);
			unlockobject.SetActive (true);
			DownLoadButtonobject.SetActive (true);
		}

		TouchOn();
	}

	public void OnLeftArrow(){
		if(!touchEnable) return;

		leftArrowTP.tweenFactor = 0f;
		leftArrowTP.PlayForward();
		// The receiver gets index first and view second inside one object array and has to unpack
		// them in that order.
		if(onLeftArrowTap != null) onLeftArrowTap(new object[]{index, view});
	}

	public void OnRightArrow(){
		if(!touchEnable) return;

		rightArrowTP.tweenFactor = 0f;
		rightArrowTP.PlayForward();
		if(onRightArrowTap != null) onRightArrowTap(new object[]{index, view});
	}

	private void setLeftArrowEnable(bool enable){
		setArrowEnable(leftArrowWidget, enable);
	}

	private void setRightArrowEnable(bool enable){
		setArrowEnable(rightArrowWidget, enable);
	}

	private void setArrowEnable(UIWidget widget, bool enable){
		// Hiding uses alpha 0 together with a disabled collider; a widget without a collider only
		// changes alpha.
		Collider col = widget.GetComponent<Collider>();
		if(col){
			col.enabled = enable;
		}



		widget.alpha = enable ? 1f : 0f;
	}

	public void OnCloseButton(){
		// IsOpened blocks closing before the open animation has finished.
		if(!touchEnable || !IsOpened) return;

		TouchOff();
		OnClose();
	}

	/// <summary>
	/// Unlike the other handlers, this one is not gated by touchEnable.
	/// </summary>
	public void OnDownloadButton(){
		Obnedor.OpenWebPage.WallPaperDL (wallpaperurl);
	}

	public override void OnClose(){
		if(closeEnabled){
			popup = null;
			base.OnClose();
		}
	}

	public override void OnTwoButton(){
		if(closeEnabled){
			popup = null;
			base.OnTwoButton();
		}
	}


	private IEnumerator fadeIn(System.Action onFinished = null){
		rootWidget.alpha = 0f;
		ta.tweenFactor = 0f;
		ta.PlayForward();
		var finish = false;
		// EventDelegate.Set replaces the handlers on onFinished; the loop waits frame by frame for
		// the flag.
		EventDelegate.Set(ta.onFinished, new EventDelegate.Callback(LambdaCallback.Create(gameObject, ()=>{
			finish = true;
		}).Exec));
		while(!finish){
			yield return null;
		}
		if(onFinished != null) onFinished();
		onFinished = null;
		yield break;
	}

	private IEnumerator fadeOut(System.Action onFinished = null){
		rootWidget.alpha = 1f;
		ta.tweenFactor = 1f;
		ta.PlayReverse();
		var finish = false;
		EventDelegate.Set(ta.onFinished, new EventDelegate.Callback(LambdaCallback.Create(gameObject, ()=>{
			finish = true;
		}).Exec));
		while(!finish){
			yield return null;
		}
		if(onFinished != null) onFinished();
		onFinished = null;
		yield break;
	}

	private IEnumerator crossFade(bool showA, System.Action onFinished = null){
		// Only viewA is tweened, and its onFinished ends the wait.
		viewATA.Play(showA);

		var finish = false;
		EventDelegate.Set(viewATA.onFinished, new EventDelegate.Callback(LambdaCallback.Create(viewA.gameObject, ()=>{
			finish = true;
		}).Exec));
		while(!finish){
			yield return null;
		}
		if(onFinished != null) onFinished();
		onFinished = null;
		yield break;
	}

	private void changeCharacterImageImmediate(Texture newTexture){
		characterImage.mainTexture = newTexture;
	}
}
