using UnityEngine;

/// <summary>
/// タッチエフェクト管理クラス（OptionalManagerSettings のプレハブとして CommonManager の下に置かれる）
/// </summary>
public class TouchEffectManager : MonoBehaviour
{
	/// <summary>
	/// タッチ位置にエフェクトを出すオブジェクト
	/// </summary>
	[SerializeField]
	private GameObject touchEffect;

	/// <summary>
	/// タッチエフェクトの有効・無効
	/// </summary>
	public void EnableTouchEffect(bool enable)
	{
		// Only the effect object is toggled. This component stays active.
		touchEffect.SetActive(enable);
	}
}
