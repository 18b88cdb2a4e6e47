/*
 * Same popup for returning players: closing never sets the continue flag or changes scene.
 */
using UnityEngine;

/// <summary>
/// 引き継ぎコード入力ポップアップ（プレイ済みのユーザー用。閉じるとそのまま戻る）
/// </summary>
public class HandOverInputPopup : HandOverInputFirstPopup
{
	protected override bool IsNewUser
	{
		get { return false; }
	}
}
