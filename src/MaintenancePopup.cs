using UnityEngine;

/// <summary>
/// メンテナンス中ポップアップ（文言はプレハブ側）
/// </summary>
public class MaintenancePopup : AliceBasePopup
{
}
