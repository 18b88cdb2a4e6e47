/*
 * Shows a commentary popup with a title, body text and character image in two views: a Comment
 * view (viewA) and an image view (viewB), switched by fading. SetUp must run first: it caches the
 * tween components the other methods use, stores the static instance, and keeps child colliders
 * off until the open animation ends. The arrows report the current index and view to caller
 * callbacks, and Change then swaps content through fade coroutines. While a transition runs,
 * touchEnable gates taps and closeEnabled makes close requests no-ops.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// 解説ボタン.
/// </summary>
public class CCommentaryPopup : AliceBasePopup {
	public enum ViewType{
		Comment = 0,
		ImageView,
	}

	/// <summary>
	/// Set by SetUp and cleared only when a close is actually let through, so it refers to the
	/// popup that is still open.
	/// </summary>
	public static CCommentaryPopup popup = null;
	private ViewType view;
	/// <summary>
	/// The setter writes both labels so the title matches in either view; the getter reads titleA
	/// only.
	/// </summary>
	private string title{
		get{ return titleA.text; }
		set{ titleA.text = titleB.text = value; }
	}
	private string body{
		get{ return bodyA.text; }
		set{ bodyA.text = value; }
	}

	[SerializeField] private UIWidget rootWidget;
	[SerializeField] private TweenAlpha ta;

	[SerializeField] private UIWidget viewA;
	[SerializeField] private UIWidget viewB;
	/// <summary>
	/// Looked up in SetUp; until then changeView, crossFade and the text coroutines have no tween
	/// to use.
	/// </summary>
	private TweenAlpha viewATA;
	private TweenAlpha viewBTA;

	[SerializeField] private UILabel titleA;
	[SerializeField] private UILabel titleB;
	private TweenAlpha titleATA;
	private TweenAlpha titleBTA;
	[SerializeField] private UILabel bodyA;
	private TweenAlpha bodyATA;
	[SerializeField] private UITexture characterImage;

	[SerializeField] private UIWidget leftArrowWidget;
	[SerializeField] private UIWidget rightArrowWidget;
	[SerializeField] private TweenPosition leftArrowTP;
	[SerializeField] private TweenPosition rightArrowTP;

	[SerializeField] private TweenAlpha characterImageTA;

	[SerializeField] private UnityEngine.GameObject characterViewButton;

	private CCallButtonFrame.OnTapDelegate onLeftArrowTap;
	private CCallButtonFrame.OnTapDelegate onRightArrowTap;
	private int index;

	private Collider[] cols;

	/// <summary>
	/// Chooses how ToggleView switches views: crossfade viewA against viewB, or fade the whole root
	/// out and back in.
	/// </summary>
	[SerializeField] private bool crossFadeViewChange = true;

	/// <summary>
	/// Cleared for the length of each transition coroutine so OnClose and OnTwoButton do nothing
	/// mid-animation.
	/// </summary>
	private bool closeEnabled = true;
	private bool touchEnable = true;

	public void SetUp(int index, string name, string text, Texture texture, CCallButtonFrame.OnTapDelegate onLeftArrowTap, CCallButtonFrame.OnTapDelegate onRightArrowTap){
		popup = this;

		this.index = index;
		this.title = name;
		this.body = text;
		changeCharacterImageImmediate(texture);
		this.onLeftArrowTap = onLeftArrowTap;
		this.onRightArrowTap = onRightArrowTap;

		titleATA = titleA.GetComponent<TweenAlpha>();
		titleBTA = titleB.GetComponent<TweenAlpha>();
		bodyATA = bodyA.GetComponent<TweenAlpha>();
		viewATA = viewA.GetComponent<TweenAlpha>();
		viewBTA = viewB.GetComponent<TweenAlpha>();

		// Puts each tween at its end state so the first PlayReverse in a change coroutine starts
		// from fully played.
		titleATA.tweenFactor = 1f;
		titleBTA.tweenFactor = 1f;
		bodyATA.tweenFactor = 1f;
		characterImageTA.tweenFactor = 1f;

		// Collected once, so TouchChange toggles only the colliders present at SetUp time.
		cols = GetComponentsInChildren<Collider>();
		// Input stays off until OnOpenFinish fires; the handler is added with +=, so each SetUp
		// call on one instance adds another.
		TouchOff();
		this.OnOpenFinish += () => {
			TouchOn();
		};

		// Every popup starts in Comment view; changeView sets alphas and tween factors directly.
		changeView(ViewType.Comment, crossFadeViewChange);
	}

	private void TouchOn(){
		TouchChange(true);
	}

	private void TouchOff(){
		TouchChange(false);
	}

	private void TouchChange(bool enable){
		// The flag is set even when there are no colliders, so the tap handlers are still gated.
		touchEnable = enable;

		if(cols == null || cols.Length == 0) return;
		foreach(var col in cols){
			col.enabled = enable;
		}
	}

	public void Change(int index, string name, string text, Texture texture){
		this.index = index;

		TouchOff();
		// Title and body fade in parallel, but only the body coroutine's callback turns input back
		// on; the image is swapped at once and the image button appears only when there is a
		// texture.
		if(view == ViewType.Comment){
			StartCoroutine(changeTitleText(name));
			StartCoroutine(changeBodyText(text, ()=>{TouchOn();}));
			changeCharacterImageImmediate(texture);
			if(texture == null) characterViewButton.SetActive(false);
			else characterViewButton.SetActive(true);
		}else if(view == ViewType.ImageView){
			this.title = name;
			this.body = text;
			// With no texture there is nothing to show, so the popup toggles back to Comment view;
			// otherwise the image fades to the new texture.
			if(texture == null){
				changeCharacterImageImmediate(texture);
				StartCoroutine(ToggleView(()=>{TouchOn();}));
			}else{
				// If the texture is the same object, changeCharacterImage runs the callback at
				// once, so touch still comes back.
				StartCoroutine(changeCharacterImage(texture, ()=>{TouchOn();}));
			}
		}
	}

	public void OnLeftArrow(){
		if(!touchEnable) return;

		// Restarting the position tween from zero replays the arrow's nudge on every tap; the
		// callback receives the current index and view.
		leftArrowTP.tweenFactor = 0f;
		leftArrowTP.PlayForward();
		if(onLeftArrowTap != null) onLeftArrowTap(index, view);
	}

	public void OnRightArrow(){
		if(!touchEnable) return;

		rightArrowTP.tweenFactor = 0f;
		rightArrowTP.PlayForward();
		if(onRightArrowTap != null) onRightArrowTap(index, view);
	}

	private void setLeftArrowEnable(bool enable){
		setArrowEnable(leftArrowWidget, enable);
	}

	private void setRightArrowEnable(bool enable){
		setArrowEnable(rightArrowWidget, enable);
	}

	/// <summary>
	/// Alpha 0 hides the arrow and a disabled collider stops taps; if the widget has no collider,
	/// only the alpha changes.
	/// </summary>
	private void setArrowEnable(UIWidget widget, bool enable){
		Collider col = widget.GetComponent<Collider>();
		if(col){
			col.enabled = enable;
		}

		widget.alpha = enable ? 1f : 0f;
	}

	public void OnCloseButton(){
		if(!touchEnable || !IsOpened) return;

		TouchOff();

		// Close in Comment view closes the popup; in image view it only returns to Comment view.
		if(view == ViewType.Comment){
			OnClose();
		}else if(view == ViewType.ImageView){
			StartCoroutine(ToggleView(()=>{TouchOn();}));
		}
	}

	public void OnShowImageButton(){
		if(!touchEnable) return;

		// Only acts from Comment view, so repeated taps cannot toggle back.
		if(view == ViewType.Comment){
			TouchOff();
			StartCoroutine(ToggleView(()=>{TouchOn();}));
		}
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

	/// <summary>
	/// Alpha and tweenFactor are set together so a later crossFade Play starts from the matching
	/// state. The image button is shown only in Comment view with a texture, and is left as it is
	/// in image view.
	/// </summary>
	private void changeView(ViewType type, bool animation = false){
		view = type;
		if(view == ViewType.Comment){
			viewA.alpha = 1f;
			viewATA.tweenFactor = 1f;
			viewB.alpha = 0f;
			viewBTA.tweenFactor = 0f;
		}else{
			viewA.alpha = 0f;
			viewATA.tweenFactor = 0f;
			viewB.alpha = 1f;
			viewBTA.tweenFactor = 1f;
		}

		if(characterImage.mainTexture == null){
			characterViewButton.SetActive(false);
		}else{
			if(view == ViewType.Comment){
				characterViewButton.SetActive(true);
			}
		}
	}

	/// <summary>
	/// Editor context-menu entries for previewing each view without playing.
	/// </summary>
	[ContextMenu("Comment View")]
	private void changeViewComment(){
		changeView(ViewType.Comment);
	}

	[ContextMenu("Image View")]
	private void changeViewImage(){
		changeView(ViewType.ImageView);
	}

	private IEnumerator ToggleView(System.Action onFinished = null){
		closeEnabled = false;
		if(crossFadeViewChange){
			// Leaving image view passes true, so viewA fades in and viewB out; leaving Comment
			// view passes false. changeView runs afterwards to snap the final values.
			yield return StartCoroutine(crossFade(view == ViewType.ImageView));

			if(view == ViewType.Comment){
				changeView(ViewType.ImageView);
			}else{
				changeView(ViewType.Comment);
			}
		}else{
			yield return StartCoroutine(fadeOut());

			if(view == ViewType.Comment){
				changeView(ViewType.ImageView);
			}else{
				changeView(ViewType.Comment);
			}
			yield return StartCoroutine(fadeIn());
		}
		closeEnabled = true;
	
		if(onFinished != null) onFinished();
		onFinished = null;
		yield break;
	}

	private IEnumerator fadeIn(System.Action onFinished = null){
		rootWidget.alpha = 0f;
		ta.tweenFactor = 0f;
		ta.PlayForward();
		var finish = false;
		// EventDelegate.Set replaces any handlers already on onFinished; the loop below polls the
		// flag once per frame until the tween ends.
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
		// Play(true) runs forward and Play(false) in reverse, so the two views move in opposite
		// directions; completion is taken from viewA's tween alone.
		viewATA.Play(showA);
		viewBTA.Play(!showA);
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

	private IEnumerator changeBodyText(string newText, System.Action onFinished = null){
		// Unchanged text finishes at once without touching closeEnabled. Otherwise the label fades
		// out, its text is replaced while hidden, and it fades back in.
		if(body == newText){ if(onFinished != null) onFinished(); yield break; }

		closeEnabled = false;
		var finish = false;
		bodyATA.PlayReverse();
		EventDelegate.Set(bodyATA.onFinished, new EventDelegate.Callback(LambdaCallback.Create(bodyA.gameObject, ()=>{
			finish = true;
		}).Exec));
		while(!finish){
			yield return null;
		}
		body = newText;
		finish = false;
		bodyATA.PlayForward();
		// The handler is set again because the finished flag was reset and Set replaces the list
		// for the forward play.
		EventDelegate.Set(bodyATA.onFinished, new EventDelegate.Callback(LambdaCallback.Create(bodyA.gameObject, ()=>{
			finish = true;
		}).Exec));
		while(!finish){
			yield return null;
		}
		closeEnabled = true;

		if(onFinished != null) onFinished();
		onFinished = null;
		yield break;
	}

	private IEnumerator changeTitleText(string newText, System.Action onFinished = null){
		if(title == newText){ if(onFinished != null) onFinished(); yield break; }

		closeEnabled = false;
		var finish = false;
		var ta = titleATA;
		var obj = titleA.gameObject;
		// In image view the visible title label is titleB, so its tween is the one faded; the
		// title setter still writes both labels.
		if(view == ViewType.ImageView){
			ta = titleBTA;
			obj = titleB.gameObject;
		}
		ta.PlayReverse();
		EventDelegate.Set(ta.onFinished, new EventDelegate.Callback(LambdaCallback.Create(obj.gameObject, ()=>{
			finish = true;
		}).Exec));
		while(!finish){
			yield return null;
		}
		title = newText;
		finish = false;
		ta.PlayForward();
		EventDelegate.Set(ta.onFinished, new EventDelegate.Callback(LambdaCallback.Create(obj.gameObject, ()=>{
			finish = true;
		}).Exec));
		while(!finish){
			yield return null;
		}
		closeEnabled = true;

		if(onFinished != null) onFinished();
		onFinished = null;
		yield break;
	}

	private IEnumerator changeCharacterImage(Texture newTexture, System.Action onFinished = null){
		// The textures are compared by reference; the swap happens between the reverse and forward
		// plays of characterImageTA.
		if(characterImage.mainTexture == newTexture){ if(onFinished != null) onFinished(); yield break; }

		closeEnabled = false;
		var finish = false;
		characterImageTA.PlayReverse();
		EventDelegate.Set(characterImageTA.onFinished, new EventDelegate.Callback(LambdaCallback.Create(characterImageTA.gameObject, ()=>{
			finish = true;
		}).Exec));
		while(!finish){
			yield return null;
		}
		characterImage.mainTexture = newTexture;
		finish = false;
		characterImageTA.PlayForward();
		EventDelegate.Set(characterImageTA.onFinished, new EventDelegate.Callback(LambdaCallback.Create(characterImageTA.gameObject, ()=>{
			finish = true;
		}).Exec));
		while(!finish){
			yield return null;
		}
		closeEnabled = true;

		if(onFinished != null) onFinished();	
		onFinished = null;
		yield break;
	}

	private void changeCharacterImageImmediate(Texture newTexture){
		characterImage.mainTexture = newTexture;
	}
}
