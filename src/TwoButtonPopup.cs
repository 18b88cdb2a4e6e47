/*
 * Builds a dialog by creating it, filling the texts, configuring one or both buttons, then calling
 * Show. Each SetButton call labels a button, stores its action and makes the button visible.
 * OnLeftButton and OnRightButton then run the stored action. Every action must call Close itself,
 * as both static helpers do for their buttons.
 */
using UnityEngine;

/// <summary>
/// タイトル・本文と左右2つのボタンのポップアップ
/// ボタンは設定されたものだけ表示する。ボタンを押しても閉じないので、閉じる時はアクションで Close を呼ぶ。
/// </summary>
public class TwoButtonPopup : PopupBase
{
	private const string OkText = "ＯＫ";
	private const string CancelText = "キャンセル";

	[SerializeField]
	private UILabel titleLabel;
	[SerializeField]
	private UILabel bodyLabel;
	[SerializeField]
	private GameObject leftButton;
	[SerializeField]
	private UILabel leftButtonLabel;
	[SerializeField]
	private GameObject rightButton;
	[SerializeField]
	private UILabel rightButtonLabel;

	private System.Action onLeftButton;
	private System.Action onRightButton;

	private void Awake()
	{
		// Both buttons start hidden, so only sides given a SetButton call appear.
		leftButton.SetActive(false);
		rightButton.SetActive(false);
	}

	/// <summary>
	/// タイトルと本文
	/// </summary>
	public void SetTexts(string title, string body)
	{
		titleLabel.text = title;
		bodyLabel.text = body;
	}

	/// <summary>
	/// 本文のはみ出し方
	/// </summary>
	public void SetOverflow(UILabel.Overflow overflow)
	{
		bodyLabel.overflowMethod = overflow;
	}

	/// <summary>
	/// 左ボタン
	/// </summary>
	public void SetButtonLeft(string text, System.Action action)
	{
		leftButtonLabel.text = text;
		// A second call for the same side replaces the earlier action and label.
		onLeftButton = action;
		leftButton.SetActive(true);
	}

	/// <summary>
	/// 右ボタン
	/// </summary>
	public void SetButtonRight(string text, System.Action action)
	{
		rightButtonLabel.text = text;
		onRightButton = action;
		rightButton.SetActive(true);
	}

	/// <summary>
	/// OKボタン（右）
	/// </summary>
	public void SetButtonOk(System.Action action)
	{
		SetButtonRight(OkText, action);
	}

	/// <summary>
	/// キャンセルボタン（左）。アクションが無ければ閉じるだけ
	/// </summary>
	public void SetButtonCancel(System.Action action = null)
	{
		if (action == null)
		{
			// This is bound to this instance, so the default cancel closes this same popup and
			// nothing else.
			action = Close;
		}
		SetButtonLeft(CancelText, action);
	}

	/// <summary>
	/// OKボタンだけのダイアログ
	/// </summary>
	public static void ShowDialogOk(string title, string body)
	{
		TwoButtonPopup popup = PopupBase.Create<TwoButtonPopup>();
		popup.SetTexts(title, body);
		// The OK action is only Close, so pressing OK just dismisses the dialog.
		popup.SetButtonOk(popup.Close);
		popup.Show();
	}

	/// <summary>
	/// OK・キャンセルのダイアログ
	/// </summary>
	public static void ShowDialogOkCancel(string title, string body, System.Action ok)
	{
		TwoButtonPopup popup = PopupBase.Create<TwoButtonPopup>();
		popup.SetTexts(title, body);
		// The dialog closes first, then the caller's action runs; ok must be non-null or the press
		// throws after closing.
		popup.SetButtonOk(() => {
			popup.Close();
			ok();
		});
		popup.SetButtonCancel();
		popup.Show();
	}

	#region イベント
	public void OnLeftButton()
	{
		// The action is null when this side was never set, and the press is then ignored.
		if (onLeftButton != null)
		{
			onLeftButton();
		}
	}

	public void OnRightButton()
	{
		if (onRightButton != null)
		{
			onRightButton();
		}
	}
	#endregion
}
