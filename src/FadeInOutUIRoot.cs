using UnityEngine;

using Obnedor;

/// <summary>
/// フェード用制御クラス
/// </summary>
/// <remarks>
/// Popupに紐づける形で行うと2つフェード要素目が表示された時に、
/// 正常に動作しなくなるので、親要素管理用のクラスを新規に作成し
/// 連続呼び出しされても、2つ要素化にならないようにした
/// </remarks>
public class FadeInOutUIRoot : MonoBehaviour {

	/// <summary>
	/// 初動処理
	/// </summary>
	void Awake()
	{
		DontDestroyOnLoad (gameObject);
	}
	
	/// <summary>
	/// UIカメラのタッチ・マウス入力を無効化
	/// </summary>
	public void Setup()
	{
		// Turning off touch and mouse on this camera stops the fade layer from taking input.
		var camera = GetComponentInChildren< UICamera >();
		camera.useTouch = false;
		camera.useMouse = false;
	}

	void Start()
	{
		Setup();
	}
}
