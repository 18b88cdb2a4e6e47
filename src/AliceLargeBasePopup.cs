/*
 * Large-size popup dialog with the same open tracking and close flow as the standard popup.
 * IsOpened turns true 0.1 seconds after the UIWindow's open animation finishes. The back key,
 * root-panel taps and both buttons close only while it is true. OnCloseStart or OnTwoCloseStart,
 * when set, replaces the plain Close, and the matching finish callback runs once the window's
 * close event fires. OneButtonText and ShowOneButton assume their label and button objects are
 * assigned in the inspector.
 */
using System;
using System.Collections;
using Obnedor;
using UnityEngine;

/// <summary>
/// ぽっぷあっぷてすとのどってやってみよー。
/// </summary>
[RequireComponent(typeof(UIWindow))]
public class AliceLargeBasePopup : PopupBase
{
	[SerializeField]
	protected UILabel titleLabel;
	[SerializeField]
	protected UILabel bodyLabel;
	[SerializeField]
	protected UILabel oneButtonLabel;
	[SerializeField]
	protected UILabel leftButtonLabel;
	[SerializeField]
	protected UILabel rightButtonLabel;
	[SerializeField]
	protected GameObject oneButton;
	[SerializeField]
	protected GameObject twoButton;
	
	/// <summary>
	/// Filled from the required UIWindow in Start, so closing before Start has run would fail here.
	/// </summary>
	protected UIWindow window;

	public System.Action OnOpenFinish { get; set; }
	
	public System.Action OnCloseStart { get; set; }
	public System.Action OnCloseFinish { get; set; }
	
	public System.Action OnTwoCloseStart { get; set; }
	public System.Action OnTwoCloseFinish { get; set; }

	/// <summary>
	/// Gets a value indicating whether this instance is opened.
	/// これがfalseの時にイベント生成すると、動画スキップが出来てしまうので注意する。
	/// </summary>
	/// <value><c>true</c> if this instance is opened; otherwise, <c>false</c>.</value>
	public bool IsOpened { get; private set; }

	// タップで閉じられないかどうか
	public bool IsDisableDisplayTouch { get; set; }

	// Backキーで閉じられないかどうか
	public bool IsDisableBackKey { get; set; }
	
	public string Title 
	{ 
		get
		{ 
			return titleLabel.text;
		}
		set
		{ 
			titleLabel.text = value;
		}
	}
	public string Body 
	{ 
		get
		{ 
			return bodyLabel.text;
		}
		set
		{ 
			bodyLabel.text = value;
		}
	}
	
	public string OneButtonText 
	{ 
		set
		{ 
			oneButtonLabel.text = value;
		}
	}
	
	public string LeftButtonLocalizeKey 
	{ 
		set
		{ 
			leftButtonLabel.GetComponent<UILocalize>().key = value;
		}
	}
	public string RightButtonLocalizeKey 
	{ 
		set
		{ 
			rightButtonLabel.GetComponent<UILocalize>().key = value;
		}
	}
	
	protected virtual void Start()
	{
		window = GetComponent<UIWindow>();
		window.onOpenFinish += (obj) => {
			// IsOpened is set by the coroutine 0.1 seconds later, not here, so close input right
			// after the animation is still ignored.
			StartCoroutine(Wait());
			
			if (OnOpenFinish != null)
			{
				OnOpenFinish();
			}
		};
	
		var root = PopupBase.GetPopupRoot();
		var panel = root.GetComponent<PopupPanel>();
		// Replaces whatever Callback the shared popup root held, so taps on the root panel reach
		// this popup from now on.
		panel.Callback = OnBack;

		if( bodyLabel != null )
		{
			bodyLabel.ResizeCollider();
		}
	}
	
	void Update ()
	{
		if (Input.GetKeyDown(KeyCode.Escape) )
		{
			OnBackKey();
		}
	}
	
	/// <summary>
	/// ボタン(1個)の表示
	/// </summary>
	public void ShowOneButton()
	{
		// No null checks here, so both button objects must be assigned.
		oneButton.SetActive(true);
		twoButton.SetActive(false);
	}
	
	#region 開けたらClose終了待ちの動画とかいろいろするようにしようね
	private IEnumerator Wait()
	{
		yield return new WaitForSeconds(0.1f);
		
		IsOpened = true;
	}
	#endregion
	
	#region イベント
	private void OnBackKey()
	{
		// 開けてないのにCloseすると動画が止まってしまう。
		if (!IsOpened)
		{
			return;
		}
		
		// The back key is honoured only once fully open and only when IsDisableBackKey is false.
		if (IsDisableBackKey)
		{
			return;
		}
		
		OnClose();
	}
	
	private void OnBack()
	{
		// 開けてないのにCloseすると動画が止まってしまう。
		if (!IsOpened)
		{
			return;
		}
		
		if (IsDisableDisplayTouch)
		{
			return;
		}
		
		OnClose();
	}
	
	/// <summary>
	/// ２つのボタンの方が押された
	/// 基本的にはコールバックを設定して、アラートポップアップを閉じるコールバックを作って実行してください。
	/// </summary>
	public virtual void OnTwoButton()
	{
		// 開けてないのにCloseすると動画が止まってしまう。
		if (!IsOpened)
		{
			return;
		}
		// Cleared at once, so a second press returns early and no duplicate finish handler is
		// added.
		IsOpened = false;
		
		// A set OnTwoCloseStart runs instead of Close, so that callback must close the popup if
		// closing is wanted.
		if( OnTwoCloseStart == null )
		{
			Close();
		}
		else
		{
			OnTwoCloseStart();
		}
		
		window.onCloseFinish += (gameObject) => {
			if (OnTwoCloseFinish != null)
			{
				OnTwoCloseFinish();
			}
		};
	}
	
	/// <summary>
	/// ポップアップClose
	/// 基本的にはコールバックを設定して、アラートポップアップを閉じるコールバックを作って実行してください。
	/// </summary>
	public virtual void OnClose()
	{
		// 開けてないのにCloseすると動画が止まってしまう。
		if (!IsOpened)
		{
			return;
		}
		IsOpened = false;
		
		// Same rule for the plain close: OnCloseStart replaces Close rather than running before
		// it.
		if( OnCloseStart == null )
		{
			Close();
		}
		else
		{
			OnCloseStart();
		}
		
		window.onCloseFinish += (gameObject) => {
			if (OnCloseFinish != null)
			{
				OnCloseFinish();
			}
		};
	}
	#endregion
}
