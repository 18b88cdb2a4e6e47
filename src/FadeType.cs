/// <summary>
/// CommonManager のフェードの種類
/// </summary>
public enum FadeType
{
	/// <summary>
	/// The only fade kind this enum defines.
	/// </summary>
	Normal,
}
