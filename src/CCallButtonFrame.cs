using UnityEngine;

/// <summary>
/// カーテンコールのボタンフレーム
/// </summary>
public class CCallButtonFrame : MonoBehaviour
{
	/// <summary>
	/// タップ時のコールバック（選択中の番号と表示の種類）
	/// </summary>
	public delegate void OnTapDelegate(int index, CCommentaryPopup.ViewType view);
}
