/*
 * Shows an issued handover code: assigning HandoverCode writes its Code into the label, and
 * nothing reads it back.
 */
using UnityEngine;
using Obnedor;

/// <summary>
/// 発行した引き継ぎコードの表示ポップアップ
/// </summary>
public class HandOveringPopup : AliceBasePopup
{
	[SerializeField]
	private UILabel codeLabel;

	public HandoverCode HandoverCode
	{
		set
		{
			codeLabel.text = value.Code;
		}
	}
}
