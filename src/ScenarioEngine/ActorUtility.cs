/*
 * Resizes a UITexture widget to its texture's pixel size times the screen scale factors in
 * Setting, doubling small images so they match their full-size counterparts.
 */
using UnityEngine;

namespace ScenarioEngine
{
/// <summary>
/// 画像表示の補助
/// </summary>
public static class ActorUtility {
    /// <summary>
    /// 小さい画像(_s)は元の画像の半分の大きさ
    /// </summary>
    private const float SMALL_IMAGE_SCALE = 2f;

    /// <summary>
    /// 貼られているテクスチャを画像の基準サイズから画面サイズに合わせた大きさにする
    /// </summary>
    public static void ScaleTexture(UITexture uiTexture) {
        Scale(uiTexture, 1f);
    }

    /// <summary>
    /// 小さい画像をもとの画像と同じ大きさで表示する
    /// </summary>
    public static void ScaleTextureSmall(UITexture uiTexture) {
        Scale(uiTexture, SMALL_IMAGE_SCALE);
    }

    private static void Scale(UITexture uiTexture, float scale) {
        Texture texture = uiTexture.mainTexture;
        if (texture == null) {
            return;
        }
        // For example, a 100×50 small texture with both scale factors at 1.5 becomes 300×150.
        uiTexture.width = Mathf.RoundToInt(texture.width * scale * Setting.imageScaleX);
        uiTexture.height = Mathf.RoundToInt(texture.height * scale * Setting.imageScaleY);
    }
}
}
