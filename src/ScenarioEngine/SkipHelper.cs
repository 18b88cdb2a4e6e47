/*
 * Static memory filled during skip-to-save-page. It holds the text added per TextLayer in order,
 * the last texture filename per layer name and an active state per layer. ClearText empties only
 * the text at page breaks, so texture state persists. AllText returns the live dictionary, so
 * callers see later additions.
 */
using System.Collections.Generic;
using UnityEngine;

namespace ScenarioEngine
{
/// <summary>
/// セーブページまでのスキップ中に、最後に表示されるはずの画像と文章を覚えておく
/// </summary>
public static class SkipHelper {
    /// <summary>
    /// スキップ中に追加された文章
    /// </summary>
    public class TextElement {
        public string text;
        public Color color;
        public Color background;
        public Color underline;

        public TextElement(string text, Color color, Color background, Color underline) {
            this.text = text;
            this.color = color;
            this.background = background;
            this.underline = underline;
        }
    }

    /// <summary>
    /// The lists keep insertion order, so text can be replayed in sequence.
    /// </summary>
    private static Dictionary<TextLayer, List<TextElement>> texts = new Dictionary<TextLayer, List<TextElement>>();
    private static Dictionary<string, string> newestTextures = new Dictionary<string, string>();
    private static Dictionary<string, bool> activeTextures = new Dictionary<string, bool>();

    public static void AddText(TextLayer layer, string text, Color color) {
        // Uses the Character default background and underline colours.
        AddText(layer, text, color, Character.DEFAULT_BACKGROUND, Character.DEFAULT_UNDERLINE);
    }

    public static void AddText(TextLayer layer, string text, Color color, Color background, Color underline) {
        if (!texts.ContainsKey(layer)) {
            texts[layer] = new List<TextElement>();
        }
        texts[layer].Add(new TextElement(text, color, background, underline));
    }

    public static Dictionary<TextLayer, List<TextElement>> AllText() {
        return texts;
    }

    /// <summary>
    /// ページが消されたので文章を忘れる
    /// </summary>
    public static void ClearText() {
        // Texture dictionaries are left untouched.
        texts.Clear();
    }

    /// <summary>
    /// レイヤーに最後に指定された画像
    /// </summary>
    public static void SetNewestTexture(string layer, string filename) {
        newestTextures[layer] = filename;
    }

    public static string NewestTexture(string layer) {
        string filename;
        if (newestTextures.TryGetValue(layer, out filename)) {
            return filename;
        }
        // An unknown layer gives an empty string, not null.
        return string.Empty;
    }

    public static void ActivateTexture(string layer) {
        activeTextures[layer] = true;
    }

    public static void DeactivateTexture(string layer) {
        activeTextures[layer] = false;
    }

    public static bool IsActiveTexture(string layer) {
        bool active;
        // Unknown layers count as inactive.
        return activeTextures.TryGetValue(layer, out active) && active;
    }
}
}
