/*
 * Plays screen fades by instantiating a veil prefab chosen by FadeType under a shared root panel
 * and running that veil's fade coroutine. FadeOut and FadeIn are static coroutines that follow the
 * same steps. Each fetches the singleton, activates the root from panelData and builds the
 * Resources path as prefabBasePath, a slash and the table entry. It then instantiates the veil,
 * moves it onto the root's layer, parents it to the root and waits for the veil's own FadeOut or
 * FadeIn. Each call stores its new veil in fadeVeil, replacing the earlier reference. Clear swaps
 * in a fresh RootPanelData.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Obnedor;
using Obnedor.UniLib;

public class FadeManager : SingletonBehaviourBase<FadeManager> {

	public enum FadeType
	{
		Normal,
		Normal_Now,
		Now_Now
	}
	
	string prefabBasePath = "Prefabs/Fade";
	RootPanelData panelData = new RootPanelData("FadeInOutRootPanel");	// フェードインアウト用パネルデータ
	
	/// <summary>
	/// Maps each FadeType to a prefab name under prefabBasePath, so Normal resolves to
	/// Prefabs/Fade/NormalFade; a type missing here makes FadeOut and FadeIn end without touching
	/// the root.
	/// </summary>
	static Dictionary<FadeType, string> fadeTypePrefabPath = new Dictionary<FadeType, string>
	{
		{FadeType.Normal, "NormalFade"},
		{FadeType.Normal_Now, "Normal_NowFade"},
		{FadeType.Now_Now, "Now_NowFade"}
	};
	
	FadeVeilBase fadeVeil;

	public GameObject GetFadeInOutRoot()
	{
		return panelData.GetRootObject();
	}

	/// <summary>
	/// クリア処理
	/// </summary>
	public static void Clear() {
		FadeManager fadeManager = FadeManager.GetInstance();
		fadeManager.panelData = new RootPanelData("fadeInOutRootPanel");
	}
	
	// フェードアウト実行
	public static IEnumerator FadeOut(FadeType type = FadeType.Normal) {
		
		if (!fadeTypePrefabPath.ContainsKey(type)) {
			yield break; 
		}
		
		FadeManager fadeManager = FadeManager.GetInstance();
		
		GameObject root = fadeManager.GetFadeInOutRoot();
		root.SetActive(true);
		
		string path = "";
		if (!fadeTypePrefabPath.TryGetValue(type, out path)) {
			yield break;
		}
		path = fadeManager.prefabBasePath + "/" + path;
		
		fadeManager.fadeVeil = ObnedorTools.CreateFromResourcePrefab<FadeVeilBase>(path);
		ObnedorTools.ChangeLayer(fadeManager.fadeVeil.gameObject, root.layer);
		ObnedorTools.AddChildByInstance(root, fadeManager.fadeVeil.gameObject);
		
		// The veil's coroutine is started on the manager rather than on the caller, so it runs on
		// the singleton's MonoBehaviour; yielding it keeps the caller waiting until the fade has
		// finished.
		yield return fadeManager.StartCoroutine(fadeManager.fadeVeil.FadeOut());
	}
	
	// フェードイン実行
	public static IEnumerator FadeIn(FadeType type = FadeType.Normal) {
		
		if (!fadeTypePrefabPath.ContainsKey(type)) {
			yield break; 
		}
		
		FadeManager fadeManager = FadeManager.GetInstance();
		
		GameObject root = fadeManager.GetFadeInOutRoot();
		root.SetActive(true);
		
		string path = "";
		if (!fadeTypePrefabPath.TryGetValue(type, out path)) {
			yield break;
		}
		path = fadeManager.prefabBasePath + "/" + path;
		
		fadeManager.fadeVeil = ObnedorTools.CreateFromResourcePrefab<FadeVeilBase>(path);
		ObnedorTools.ChangeLayer(fadeManager.fadeVeil.gameObject, root.layer);
		ObnedorTools.AddChildByInstance(root, fadeManager.fadeVeil.gameObject);
		
		yield return fadeManager.StartCoroutine(fadeManager.fadeVeil.FadeIn());
	}
}
