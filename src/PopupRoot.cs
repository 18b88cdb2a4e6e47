/*
 * Shows one popup at a time under a persistent root. Each frame, Update treats the first child as
 * the active popup, shows the shutter and fades the veil in when children appear, and fades the
 * veil out when the last child goes. When a new child arrives while one is already shown, the
 * shown popup is moved into a PopupSaveArea. When the root becomes empty, PopupSaveArea.ComeBack
 * brings back the most recently saved popup. Children tagged "ErrorWindow" take priority: while
 * one is active, every other child is evacuated.
 */
using UnityEngine;
using System.Collections.Generic;

using Obnedor;

/// <summary>
/// ポップ要素制御クラス
/// </summary>
/// <remarks>
/// ※※※　注意点　※※※
///
/// PanelはDepthを変更することを推奨しない
/// これはUI描画がPanelの深度によって行われているためであり、変更してしまうと、内包されている
/// DrawCallも再DrawCallがされる可能性がある
///
/// そのため、UIモードはDepthを重視しているためこれを使用することは推奨されない
/// 代わりにColider無しの視覚的に配置されているGameObectも配置して、
/// Popupの前後関係を減らし、DrawCallの変動を減らすことが可能である
///
/// </remarks>
public class PopupRoot : MonoBehaviour
{
	/// <summary>
	/// Length in seconds of each veil alpha tween.
	/// </summary>
	private const float FadeTime = 0.15f;

	// ポップアップカメラのデフォルト深度
	public const int PopupRootCameraDepth = 70;
	[SerializeField] private GameObject veil;

	/// <summary>
	/// ベールの表示有無
	/// </summary>
	public bool isVeilActive {
		get {
			return _isVeilActive;
		}
		set {
			// The veil object is toggled only when the value actually changes, so assigning the
			// same value again does nothing.
			if(_isVeilActive != value) {
				_isVeilActive = value;
				veil.SetActive(value);
			}
		}
	}

	/// <summary>
	/// シャッター
	/// </summary>
	[SerializeField] private GameObject shatter;
	
	/// <summary>
	/// True from the frame a child is first seen until the root empties and nothing is restored.
	/// Update uses it so the show and hide steps run only on those changes.
	/// </summary>
	private bool isPop = false;

	/// <summary>
	/// 現在アクティブなポップ要素
	/// </summary>
	private Transform _activePopup = null;

	/// <summary>
	/// 過去の要素数
	/// </summary>
	[SerializeField] private int beforePopupCount = 0;

	/// <summary>
	/// ポップ要素用カメラ
	/// </summary>
	[SerializeField] private Camera popupCamera = null;

	/// <summary>
	/// ポップアップ要素のUIRoot
	/// </summary>
	[SerializeField] private UIRoot myRoot = null;

	/// <summary>
	/// ベール画像表示
	/// </summary>
	[SerializeField] private bool _isVeilActive = true;

	/// <summary>
	/// Has Child
	/// </summary>
	public bool hasChild
	{
		get
		{
			if(transform.childCount <= 0) {
				return false;
			}
			return true;
		}
	}
	
	private Transform activePopup
	{
		get {
			return _activePopup;
		}
		set {
			_activePopup = value;
			// Setting a popup starts a tween of the veil to alpha 0.5, unless the popup has a
			// FadeVeilBase; fade screens get no veil this way. Setting null starts nothing.
			if(_activePopup != null /* 生成時もベールを表示 */
			   && _activePopup.GetComponent<FadeVeilBase>() == null) { /* フェード要素を持ってたら再生自体を禁止 */
				TweenAlpha.Begin(veil, FadeTime, 0.5F).delay = 0.001F;
			}
		}
	}

	void Awake()
	{
		DontDestroyOnLoad (gameObject);
		// Save areas place their cameras just below this depth, one step lower for each stacked
		// area.
		popupCamera.depth = PopupRootCameraDepth;
	}
	
	void Start()
	{
		shatter.SetActive(false);
	}
	
	void Update()
	{
		// ポップアップを確認する
		if(!NGUITools.IsChild(transform, activePopup)) {
			if(transform.childCount <= 0) {
				activePopup = null;
			}
			else {
				activePopup = transform.GetChild(0);
			}
		}

		if(isPop) { /* ポップ状態にある場合 */
			/* 子供となるポップ要素が無ければ */
			if(transform.childCount <= 0) {
				// When the root empties, a saved popup is restored first. Only when none is left
				// does the root leave the popup state and fade the veil to zero.
				if( PopupSaveArea.ComeBack( gameObject ) == false )
				{
					/* deactive */
					activePopup = null;
					/* Shatter表示無効化 */
					shatter.SetActive(false);
					/* non-pop-up */
					isPop = false;
					
					/* ベールをフェードアウト */
					if(isVeilActive) {
						veil.SetActive(true);
						TweenAlpha.Begin(veil, FadeTime, 0F);
					}
				}
				else
				{
					activePopup = transform.GetChild(0);
					RefreshPanels();
				}
			}
		}
		/* ポップ要素を発見しつつ */
		else if(transform.childCount > 0) {
			/* Shatter有効化 */
			shatter.SetActive(true);
			isPop = true;
			activePopup = transform.GetChild(0);

			/* ベールをフェードイン */
			if(isVeilActive) {
				veil.SetActive(true);
				TweenAlpha.Begin(veil, FadeTime, 0.5F);
			}
		}

		// Runs only when the child count has grown since the last frame and at least two children
		// exist, for example going from 1 to 2.
		if(beforePopupCount < transform.childCount) {
			if(transform.childCount > 1 && activePopup != null) {
				List<Transform> children = new List<Transform>();
				int errCount = 0;
				for(int i = 0; i < transform.childCount; ++i) {
					Transform child = transform.GetChild(i);
					if(child.tag == "ErrorWindow") /* エラーウィンドウの場合 */ {
						errCount++;
					}
					children.Add(child);
				}

				// With no error window, the shown popup is evacuated and the first other child
				// becomes active.
				if(errCount <= 0) /* 現在表示しているポップ要素を退避 */ {
					PopupSaveArea.EvacuateObject(activePopup.gameObject, myRoot.transform.localScale);
					RefreshPanels();
					foreach(var child in children) {
						if(activePopup != child) {
							activePopup = child;
							break;
						}
					}
				}
				else /* エラーウィンドウがあったら */ {
					// With error windows present, the first error window found becomes active if
					// the current popup is not an error window. After that, every other error
					// window and every non-error child is evacuated.
					foreach(var child in children) {
						if(child.tag == "ErrorWindow") {
							if(activePopup.tag != "ErrorWindow") {
								activePopup = child;
							}
							/* 現在表示しているエラー以外、全て退避 */
							else if(activePopup != child) {
								PopupSaveArea.EvacuateObject(child.gameObject, myRoot.transform.localScale);
							}
						}
						else /* 退避する */ {
							PopupSaveArea.EvacuateObject(child.gameObject, myRoot.transform.localScale);
						}
					}
					RefreshPanels();

					#region Debug Code
					if(errCount > 1) {
						Debug.Log("Multi Error!");
					}
					#endregion
				}
			}
		}/* エラー表示中はエラー以外を退避 */
		else if(activePopup != null && activePopup.tag == "ErrorWindow" && transform.childCount > 0) {
			// Keeps an active error window alone on screen even in frames where the child count
			// did not grow.
			for(int i = 0; i < transform.childCount; i++) {
				Transform child = transform.GetChild(i);
				if(child.tag != "ErrorWindow") /* エラーウィンドウ以外の場合 */ {
					PopupSaveArea.EvacuateObject(child.gameObject, myRoot.transform.localScale);
				}
			}
			RefreshPanels();
		}

		// Stored for the next frame's growth check.
		beforePopupCount = transform.childCount;
	}

	/// <summary>
	/// ポップアップを削除する
	/// </summary>
	/// <remarks>Unity終了時に実行しても、自分自身が消えないので、先にスタックからポップアウトしておく</remarks>
	public void ClearPopup(){
		// Brings every saved popup back into this root first, so the destroy loop below also
		// removes them and the save-area stack ends up empty.
		while( PopupSaveArea.ComeBack( gameObject ) ){
			
		}

		// 子要素があるなら削除する
		if( gameObject != null )
		{
			List< GameObject > targets = new List< GameObject >();
			// Children are collected first, so the loop does not depend on the child list while
			// objects are being destroyed.
			for( int i = 0; i < gameObject.transform.childCount; ++i )
			{
				targets.Add( gameObject.transform.GetChild( i ).gameObject );
			}

			foreach( var go in targets )
			{
				NGUITools.Destroy( go );
			}
		}
	}
	
	private void RefreshPanels()
	{
		// Refreshes this root's panel and every child panel after popups move in or out. The root
		// must have a UIPanel.
		gameObject.GetComponent<UIPanel>().Refresh();
		UIPanel[] panels = GetComponentsInChildren< UIPanel >();
		if (panels != null && panels.Length > 0)
		{
			foreach(var panel in panels)
			{
				panel.Refresh();
			}
		}
	}
}
