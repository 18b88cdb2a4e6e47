using UnityEngine;

public partial class TitleSceneManager
{
	/// <summary>
	/// 利用規約ポップアップ（AgreementPopup から SendMessage で呼ばれる）
	/// </summary>
	private void OpenAgreementPopup()
	{
		// IsFirst is set before Show so that it is in place when the popup opens.
		AgreementPopup popup = PopupBase.Create<AgreementPopup>();
		popup.IsFirst = true;
		popup.Show();
	}
}
