/*
 * Activates only layouts[index] and hides the rest; an out-of-range index hides every layout.
 */
using UnityEngine;

/// <summary>
/// レイアウトの切り替え（指定した番号のレイアウトだけを表示する）
/// </summary>
public class UILayoutManager : MonoBehaviour
{
	[SerializeField]
	private GameObject[] layouts;

	public void ChangeLayout(int index)
	{
		for (int i = 0; i < layouts.Length; i++)
		{
			layouts[i].SetActive(i == index);
		}
	}
}
