using ScenarioEngine;
using System.Security.Cryptography;
using Obnedor;
using UnityEngine;
using System.Collections.Generic;
using Obnedor.UniLib;

/// <summary>
/// リソース確認
/// </summary>
public class DebugSceneManager2 : AliceSceneBase {

    /// <summary>
    /// 初期化処理
    /// </summary>
    /// <returns></returns>
    System.Collections.IEnumerator Start()
    {
        // Fades in with the Normal_Now veil, and Start finishes once that fade ends.
        yield return StartCoroutine(FadeManager.FadeIn(FadeManager.FadeType.Normal_Now));
    }

    /// <summary>
    /// 更新処理
    /// </summary>
    private void Update()
    {
    }

    /// <summary>
    /// デバッグ画面に戻る
    /// </summary>
    public void OnReturn()
    {
        // Goes back to the "Debug" scene.
        SceneChange("Debug");
    }
}
