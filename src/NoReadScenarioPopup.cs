using UnityEngine;

/// <summary>
/// 未読のシナリオへは飛べない旨のポップアップ（文言はプレハブ側）
/// </summary>
public class NoReadScenarioPopup : AliceBasePopup
{
}
