using UnityEngine;
using Obnedor.UniLib;

/// <summary>
/// ポップアップの基底
/// </summary>
/// <remarks>
/// ポップアップはプレハブ「Prefabs/Popup/クラス名」から作り、ポップアップのルート(PopupPanel)の下に置く。
/// ルートはシーンの UIRoot の下に作られ、シーンと一緒に破棄される。
/// </remarks>
[RequireComponent(typeof(UIWindow))]
public class PopupBase : MonoBehaviour
{
	/// <summary>
	/// Prefabs load from Resources at this folder plus the class name, so each popup prefab must be
	/// named exactly after its class.
	/// </summary>
	private const string PrefabDirectory = "Prefabs/Popup/";

	/// <summary>
	/// ポップアップのルート
	/// </summary>
	private static RootPanelData popupRootData = new RootPanelData("PopupRootPanel");

	/// <summary>
	/// ポップアップを生成する（表示は Show で行う）
	/// </summary>
	public static T Create<T>() where T : PopupBase
	{
		// The prefab path comes from typeof(T).Name. The instance is parented under the shared
		// popup root, so it is destroyed with the scene.
		return ObnedorTools.CreateFromResourcePrefabInParent<T>(PrefabDirectory + typeof(T).Name, GetPopupRoot());
	}

	/// <summary>
	/// ポップアップのルートを取得する
	/// </summary>
	public static GameObject GetPopupRoot()
	{
		return popupRootData.GetRootObject();
	}

	/// <summary>
	/// 開く
	/// </summary>
	public void Show()
	{
		GetComponent<UIWindow>().Open();
	}

	/// <summary>
	/// 閉じる（閉じ終わったら破棄する）
	/// </summary>
	public void Close()
	{
		// Destroy waits until the close has finished, so the closing animation can play out before
		// the object is removed.
		UIWindow window = GetComponent<UIWindow>();
		window.onCloseFinish += (obj) => {
			Destroy(obj);
		};
		window.Close();
	}
}
