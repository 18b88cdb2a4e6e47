/*
 * Provides shared helpers: JSON conversion over MiniJSON, delayed calls run as coroutines on the
 * DelayRunner singleton, colour parsing from 0–255 strings, a cached white atlas and texture, and
 * prefab instantiation under a parent. CreateWarpingTexture hides everything except the background
 * and, optionally, character layers, renders once into a new RenderTexture and then restores
 * visibility.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace ScenarioEngine
{
/// <summary>
/// シナリオエンジンの汎用処理
/// </summary>
public static class Utility {
    private const string WHITE_ATLAS_PATH = "Atlas/WhiteAtlas";
    private const string WHITE_SPRITE_NAME = "white";

    /// <summary>
    /// Cached after the first load, and reloaded if the cached object reads as null.
    /// </summary>
    private static UIAtlas whiteAtlas;
    private static Texture2D whiteTexture;

    /// <summary>
    /// 遅延実行用のコルーチンを回す(シーンが変わると一緒に消える)
    /// </summary>
    private class DelayRunner : Singleton<DelayRunner> {
    }

    public static object DeserializeJson(string json) {
        return MiniJSON.Json.Deserialize(json);
    }

    /// <summary>
    /// jsonの連想配列をDictionary&lt;string, T&gt;にする
    /// </summary>
    public static Dictionary<string, T> JsonToDictionary<T>(object json) {
        var result = new Dictionary<string, T>();
        // Anything that is not an IDictionary, such as null, a list or a string, yields an empty
        // result; the (T) cast throws when a value is not a T.
        var dic = json as IDictionary;
        if (dic == null) {
            return result;
        }
        foreach (DictionaryEntry entry in dic) {
            result[entry.Key.ToString()] = (T)entry.Value;
        }
        return result;
    }

    /// <summary>
    /// time秒後に実行する
    /// </summary>
    public static void Delay(float time, Action action) {
        // WaitForSeconds follows Time.timeScale.
        DelayRunner.instance.StartCoroutine(DelayCoroutine(new WaitForSeconds(time), action));
    }

    /// <summary>
    /// 次のフレームで実行する
    /// </summary>
    public static void Delay(Action action) {
        // A null yield resumes on the next frame.
        DelayRunner.instance.StartCoroutine(DelayCoroutine(null, action));
    }

    /// <summary>
    /// フレームごとのTime.deltaTimeを足してtime秒たったら実行する
    /// </summary>
    public static void DelayUpdate(float time, Action action) {
        DelayRunner.instance.StartCoroutine(DelayUpdateCoroutine(time, action));
    }

    private static IEnumerator DelayCoroutine(object wait, Action action) {
        yield return wait;
        action();
    }

    /// <summary>
    /// With time ≤ 0 the action runs at once; otherwise at least one frame passes, e.g. 0.05 s at
    /// about 0.0167 s per frame takes 3 frames.
    /// </summary>
    private static IEnumerator DelayUpdateCoroutine(float time, Action action) {
        float elapsed = 0f;
        while (elapsed < time) {
            yield return null;
            elapsed += Time.deltaTime;
        }
        action();
    }

    /// <summary>
    /// 0～255の文字列から色を作る
    /// </summary>
    public static Color CreateColor(string r, string g, string b) {
        // int.Parse throws on non-integers, and values are not clamped, so "300" gives about 1.18.
        return new Color(int.Parse(r) / 255f, int.Parse(g) / 255f, int.Parse(b) / 255f);
    }

    /// <summary>
    /// "r,g,b" または "r,g,b,a"(0～255)から色を作る
    /// </summary>
    public static Color CreateColorFromCammaString(string str) {
        // Fewer than three parts throws, and alpha stays at 1 when a fourth part is absent.
        string[] rgba = str.Split(',');
        Color color = CreateColor(rgba[0], rgba[1], rgba[2]);
        if (rgba.Length > 3) {
            color.a = int.Parse(rgba[3]) / 255f;
        }
        return color;
    }

    /// <summary>
    /// 白一色のスプライトにする(色はsprite.colorで付ける)
    /// </summary>
    public static void AddWhiteAtlas(UISprite sprite) {
        if (whiteAtlas == null) {
            var prefab = Resources.Load(WHITE_ATLAS_PATH) as GameObject;
            whiteAtlas = prefab.GetComponent<UIAtlas>();
        }
        sprite.atlas = whiteAtlas;
        sprite.spriteName = WHITE_SPRITE_NAME;
    }

    /// <summary>
    /// 白一色のテクスチャ
    /// </summary>
    public static Texture LoadWhiteTexture() {
        if (whiteTexture == null) {
            // A 2×2 RGBA32 texture with no mipmaps, created once and reused.
            whiteTexture = new Texture2D(2, 2, TextureFormat.RGBA32, false);
            for (int x = 0; x < 2; x++) {
                for (int y = 0; y < 2; y++) {
                    whiteTexture.SetPixel(x, y, Color.white);
                }
            }
            whiteTexture.Apply();
        }
        return whiteTexture;
    }

    /// <summary>
    /// Resourcesのプレハブをparentの子に作ってTを返す
    /// </summary>
    public static T InstantiatePrefabFromResource<T>(string prefabName, GameObject parent) where T : Component {
        var prefab = Resources.Load(prefabName) as GameObject;
        return NGUITools.AddChild(parent, prefab).GetComponent<T>();
    }

    /// <summary>
    /// 今の画面(背景、isBgAndCharなら立ち絵も)をcameraで描いてtextureに貼る
    /// </summary>
    public static void CreateWarpingTexture(UITexture texture, Camera camera, GameObject root, bool isBgAndChar) {
        var shown = new List<string> { Parser.LAYER_BACKGROUND };
        if (isBgAndChar) {
            shown.Add(Parser.LAYER_CHARACTER);
        }

        // 取り込まないものを一時的に隠す
        var hidden = new List<GameObject>();
        var rootLayer = LayerManager.GetRootLayer().transform;
        foreach (Transform child in root.transform) {
            // Keeps the root layer and its ancestors visible, because IsChildOf is true for them;
            // other active children of root are hidden.
            if (child.gameObject.activeSelf && !rootLayer.IsChildOf(child)) {
                hidden.Add(child.gameObject);
            }
        }
        foreach (Transform child in rootLayer) {
            // Hides active children of the root layer except the background and character layers.
            if (child.gameObject.activeSelf && !shown.Contains(child.name)) {
                hidden.Add(child.gameObject);
            }
        }
        foreach (var go in hidden) {
            go.SetActive(false);
        }

        var renderTexture = new RenderTexture(Setting.width, Setting.height, 24);
        // The camera's own target is restored after the single manual render.
        var target = camera.targetTexture;
        camera.targetTexture = renderTexture;
        camera.Render();
        camera.targetTexture = target;

        // Only objects hidden here are reactivated, so objects that were already inactive stay
        // inactive.
        foreach (var go in hidden) {
            go.SetActive(true);
        }
        texture.mainTexture = renderTexture;
    }
}
}
