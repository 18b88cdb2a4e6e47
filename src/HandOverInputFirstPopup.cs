/*
 * Code-entry popup. The two-button choice hands the typed code to the scene's OnHandover. Closing
 * either starts fresh or just closes, depending on IsNewUser.
 */
using UnityEngine;
using Obnedor;

/// <summary>
/// 初回の引き継ぎコード入力ポップアップ
/// 引き継ぐ(2つボタンの方)：入力したコードで引き継ぎ
/// はじめから(閉じる)：引き継がずにメインメニューへ
/// </summary>
public class HandOverInputFirstPopup : AliceBasePopup
{
	[SerializeField]
	protected UIInput codeInput;

	/// <summary>
	/// 新規ユーザーかどうか
	/// </summary>
	protected virtual bool IsNewUser
	{
		get { return true; }
	}

	/// <summary>
	/// 引き継ぐ
	/// </summary>
	public override void OnTwoButton()
	{
		// The code is read at the press, so the callback keeps that text even if the input changes
		// later.
		string code = codeInput.value;
		OnTwoCloseFinish = () =>
		{
			FindObjectOfType<AliceSceneBase>().OnHandover(code, IsNewUser);
		};
		base.OnTwoButton();
	}

	/// <summary>
	/// はじめから
	/// </summary>
	public override void OnClose()
	{
		// A new user starting fresh gets the continue flag set and moves to MainMenu. Otherwise
		// OnCloseFinish is left as it already was.
		if (IsNewUser)
		{
			OnCloseFinish = () =>
			{
				DataManager.GetDataManager().systemSaveData.SetContinueGameFlg(true);
				FindObjectOfType<AliceSceneBase>().SceneChange("MainMenu");
			};
		}
		base.OnClose();
	}
}
