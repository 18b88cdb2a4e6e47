using UnityEngine;

/// <summary>
/// ポップアップのパネルクラス
/// </summary>
public class PopupPanel : MonoBehaviour 
{
	/// <summary>
	/// バックキーが押下された際に呼び出されるコールバック
	/// </summary>
	public System.Action Callback { get; set; }
	
	/// <summary>
	/// コリジョン用オブジェクト
	/// </summary>
	[SerializeField] private GameObject col;

	/// <summary>
	/// Update
	/// </summary>
	void Update()
	{
		// modalに対応する子要素が所属していなければ、
		if (transform.childCount <= 1)
		{
			// The first child does not count as a popup. The collider is active only while there
			// are at least two children, which matches IsExistPopup.
			col.SetActive(false);
		}
		else
		{
			col.SetActive(true);
		}
	}

	/// <summary>
	/// ポップアップが所属しているかどうかを判定する
	/// </summary>
	public bool IsExistPopup()
	{
		return transform.childCount > 1;
	}
	
	/// <summary>
	/// Back処理
	/// </summary>
	void OnBack()
	{
		if (Callback != null)
		{
			Callback();
		}
	}
}
