/*
 * Moves popups off screen into save areas that are kept on a static stack. EvacuateObject loads a
 * save area from the "GamePopupSaveArea" prefab, moves the popup under its panel and pushes the
 * area. ComeBack pops areas until it finds one that still holds a popup, moves that popup back
 * under the given root and destroys the area. After each change, CollectCameraDepth reorders
 * camera depths and positions so newer areas sit closer to the popup camera. The stack is static,
 * so every popup root shares it.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using Obnedor;
using Obnedor.UniLib;

/// <summary>
/// Popupに乗せる前に退避させておくためのクラス
/// </summary>
public class PopupSaveArea : MonoBehaviour 
{

	/// <summary>
	/// 退避領域のプレハブ名
	/// </summary>
	private const string PrefabName = "GamePopupSaveArea";

	/// <summary>
	/// ローカルオフセット
	/// </summary>
	private static Vector3 offset = new Vector3(6.0F, 6.0F, 0.0f);

	/// <summary>
	/// 管理用のスタック
	/// </summary>
	private static Stack<PopupSaveArea> stack = new Stack<PopupSaveArea>();

	/// <summary>
	/// カメラ
	/// </summary>
	private Camera _camera = null;
	
	/// <summary>
	/// 退避用パネル
	/// </summary>
	[SerializeField]
	private GameObject panel;

	/// <summary>
	/// カメラ
	/// </summary>
	private Camera savecamera
	{
		get
		{
			// Finds the first child camera the first time it is needed and reuses it afterwards.
			if (_camera == null)
			{
				_camera = GetComponentInChildren<Camera>();
			}
			return _camera;
		}
		set
		{
			_camera = value;
		}
	}
	

	/// <summary>
	/// 貫通させる
	/// </summary>
	private bool _isPenetralia = false;
	public bool isPenetralia
	{
		get
		{
			return _isPenetralia;
		}
		set
		{
			_isPenetralia = value;
			// Depth clears only the depth buffer, and Nothing clears nothing. EvacuateObject gives
			// Depth to an area pushed onto an empty stack and Nothing to areas pushed later.
			savecamera.clearFlags = _isPenetralia ? CameraClearFlags.Depth : CameraClearFlags.Nothing;
		}
	}


	/// <summary>
	/// 初期化
	/// </summary>
	void Awake()
	{
		isPenetralia = false;
		DontDestroyOnLoad (gameObject);
 	}


	/// <summary>
	/// 退避先へ移す
	/// </summary>
	/// <param name="go">退避させるオブジェクト</param>
	private void Push(GameObject go)
	{
		// The local scale is kept across the reparent and the position is set to zero, so the
		// popup sits at the panel origin at its previous scale. Its layer is changed to this
		// area's layer.
		var localScale = go.transform.localScale;
		go.transform.parent = panel.transform;
		go.transform.localPosition = Vector3.zero;
		go.transform.localScale = localScale;
		NGUITools.SetLayer(go, gameObject.layer);
		NGUITools.MarkParentAsChanged(go);
		RefreshPanels();
	}

	/// <summary>
	/// パネルの再描画
	/// </summary>
	private void RefreshPanels()
	{
		UIPanel[] panels = GetComponentsInChildren< UIPanel >();
		if (panels != null && panels.Length > 0)
		{
			foreach(var panel in panels)
			{
				NGUITools.MarkParentAsChanged(panel.gameObject);
				panel.Refresh();
			}
		}
	}

	/// <summary>
	/// 退避所からルート位置に戻す
	/// </summary>
	/// <param name="pop_root">配置ルートオブジェクト</param>
	private bool Pop(GameObject pop_root)
	{
		// Returns false when the area is empty, for example when its popup was destroyed while
		// saved; ComeBack then throws the area away. Only the first child is restored, with its
		// local scale kept and its layer set to the root's layer.
		if (panel.transform.childCount <= 0)
		{
			return false;
		}
		var target = panel.transform.GetChild(0);
		var localScale = target.localScale;
		target.transform.parent = pop_root.transform;
		target.transform.localPosition = Vector3.zero;
		target.transform.localScale = localScale;
		target.hasChanged = true;
		NGUITools.SetLayer(target.gameObject, pop_root.layer);
		NGUITools.MarkParentAsChanged(target.gameObject);

		return true;
	}

	/// <summary>
	/// 退避処理を行う
	/// </summary>
	/// <param name="go">退避させるオブジェクト</param>
	/// <remarks>退避要素分の領域を作って貫通させることで、現在の子要素を存在出来なくする</remarks>
	public static void EvacuateObject(GameObject go, Vector3 root_scale )
	{
		// A null object returns before any save area is created.
		if (go == null)
		{
			return;
		}
		
		// 退避領域を生成する
		var getOutArea = ObnedorTools.CreateFromResourcePrefab< PopupSaveArea >( PrefabName );

		// 親要素の大きさと同じにして、新要素についてくる部分をなくす
		getOutArea.transform.localScale = root_scale;
		getOutArea.Push(go);
		NGUITools.MarkParentAsChanged(go);
		
		// 第一優先
		if (stack.Count <= 0)
		{
			getOutArea.isPenetralia = true;
		}
		else
		{
			getOutArea.isPenetralia = false;
		}
		
		// カメラ管理情報に登録する
		stack.Push(getOutArea);

		// 後入れがベースの方が良いと思い、どんどん奥に
		// カメラの深度を次に上げることによってレイヤーを防ぐ
		CollectCameraDepth();
	}

	/// <summary>
	/// 戻る
	/// </summary>
	/// <param name="root">配置するルートオブジェクト</param>
	/// <returns>何かが戻ってきたら<c>true</c>、そうでないなら<c>false</c>。</returns>
	public static bool ComeBack(GameObject root)
	{
		// Areas whose popup has disappeared are destroyed and skipped. The method returns true
		// only after a popup has actually moved back, and false once the stack is empty.
		while (true)
		{
			// 退避領域が無ければ終了
			if (stack.Count <= 0)
			{
				return false;
			}
			
			var getOutArea = stack.Pop();
			
			// もし要素がなくなってたらまたもう一度取得する
			if (!getOutArea.Pop(root))
			{
				Destroy (getOutArea.gameObject);
				continue;
			}
			
			// Depths are recomputed while the popped area is already off the stack, so it no
			// longer takes a depth slot.
			CollectCameraDepth();
			Destroy (getOutArea.gameObject);
			return true;
		}
	}


	/// <summary>
	/// 退避領域のカメラ深度と位置を整える
	/// </summary>
    private static void CollectCameraDepth()
    {
        if (stack.Count <= 0)
        {
            return;
        }

        // Stack enumeration starts from the most recent push. With a popup depth of 70, the newest
        // area gets depth 69 at (6,6,0), the next gets 68 at (12,12,0), and so on.
        int index = 1;
        foreach (PopupSaveArea savedPopupResource in stack)
		{
        	savedPopupResource.savecamera.depth = PopupRoot.PopupRootCameraDepth - index;
			savedPopupResource.transform.position = offset * index;
			++index;
        }
	}
	
	/// <summary>
	/// 終了時処理
	/// </summary>
	private void OnDestroy()
	{
		// Destroying an area that is still on the stack clears the whole stack. ComeBack pops an
		// area before destroying it, so a normal restore does not trigger this.
		if (stack.Contains(this))
		{
			stack.Clear();
		}
	}
}
