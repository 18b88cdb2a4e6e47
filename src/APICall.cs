using UnityEngine;
using System.Collections;

/// <summary>
/// API呼び出しの基底（GameObjectに付けて Call() をコルーチンで実行する）
/// </summary>
public abstract class APICall : MonoBehaviour
{
	/// <summary>データマネージャー</summary>
	protected Obnedor.DataManager dataManager
	{
		// Looked up on every access, not cached.
		get { return Obnedor.DataManager.GetDataManager(); }
	}

	/// <summary>
	/// APIを呼び出して結果を反映する
	/// </summary>
	public abstract IEnumerator Call ();
}
