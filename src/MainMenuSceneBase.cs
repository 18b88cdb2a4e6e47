using UnityEngine;

/// <summary>
/// メインメニュー系シーンの基底
/// </summary>
public class MainMenuSceneBase : AliceSceneBase
{
	/// <summary>
	/// 初期化
	/// </summary>
	protected virtual void Start()
	{
		UpdateView();
	}

	/// <summary>
	/// LateUpdate（シーン側のUpdateに隠されない）
	/// </summary>
	private void LateUpdate()
	{
		// Backキー
		if (Input.GetKeyDown(KeyCode.Escape) && !PopupBase.GetPopupRoot().GetComponent<PopupPanel>().IsExistPopup())
		{
			// Back is ignored while any popup is open, so it never reaches the scene underneath.
			OnBack();
		}
	}

	/// <summary>
	/// ビューの更新
	/// </summary>
	public virtual void UpdateView()
	{
	}

	/// <summary>
	/// 戻る
	/// </summary>
	protected virtual void OnBack()
	{
	}
}
