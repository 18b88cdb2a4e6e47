/*
 * Keeps per-scene text styling and display state in static properties that forward to the
 * singleton instance, so the first access finds or creates the component. CreateCharacters reads
 * the font size coefficient and the temporary or normal colour. isDeterSkip compares the read-page
 * flag for the current script with the autosave page. textureNames records the current image per
 * layer name.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace ScenarioEngine
{
/// <summary>
/// シナリオ再生中の状態(文字色や文字効果、表示中の画像)をまとめたコントローラクラス
/// シーンが変わると状態も消える
/// </summary>
public class StateController : Singleton<StateController> {
    #region member variable
    /// <summary>
    /// Multiplies Setting.text.size, so 1 keeps the base size.
    /// </summary>
    private float _fontSizeCoefficient = 1f;
    private Color _nameColor = Color.white;
    private Color _textColor = Color.white;
    private bool _isTempTextColor;
    private Color _tempTextColor = Color.white;
    private Color _textOutlineColor = Color.black;
    private int _textShakeWidth;
    private bool _istextShake;
    private bool _istextOutline;
    private bool _istextFearfade;
    private bool _isTextSkip;
    /// <summary>
    /// レイヤー名と表示中の画像ファイル名
    /// </summary>
    private Dictionary<string, string> textureNames = new Dictionary<string, string>();
    #endregion

    #region accsessor
    /// <summary>
    /// フォントサイズの倍率
    /// </summary>
    public static float fontSizeCoefficient {
        get { return instance._fontSizeCoefficient; }
        set { instance._fontSizeCoefficient = value; }
    }

    public static Color nameColor {
        get { return instance._nameColor; }
        set { instance._nameColor = value; }
    }

    public static Color textColor {
        get { return instance._textColor; }
        set { instance._textColor = value; }
    }

    /// <summary>
    /// 次のページクリアまで一時的な文字色を使うかどうか
    /// </summary>
    public static bool isTempTextColor {
        get { return instance._isTempTextColor; }
        set { instance._isTempTextColor = value; }
    }

    public static Color tempTextColor {
        get { return instance._tempTextColor; }
        set { instance._tempTextColor = value; }
    }

    public static Color textOutlineColor {
        get { return instance._textOutlineColor; }
        set { instance._textOutlineColor = value; }
    }

    public static int textShakeWidth {
        get { return instance._textShakeWidth; }
        set { instance._textShakeWidth = value; }
    }

    public static bool istextShake {
        get { return instance._istextShake; }
        set { instance._istextShake = value; }
    }

    public static bool istextOutline {
        get { return instance._istextOutline; }
        set { instance._istextOutline = value; }
    }

    public static bool istextFearfade {
        get { return instance._istextFearfade; }
        set { instance._istextFearfade = value; }
    }

    /// <summary>
    /// 文字送り中にタップされた(または強制スキップ中)ので、このページの文章を一度に出すかどうか
    /// </summary>
    public static bool isTextSkip {
        get { return instance._isTextSkip; }
        set { instance._isTextSkip = value; }
    }

    /// <summary>
    /// 文字の表示間隔
    /// </summary>
    public static float interval {
        get { return Setting.text.interval; }
    }

    /// <summary>
    /// 既読管理が有効で、今のページをまだ読んでいないのでスキップさせないかどうか
    /// 既読ページはFilenameFlagが"ps_スクリプト名"に記録している
    /// </summary>
    public static bool isDeterSkip {
        get {
            // With read management off, skip is never stopped.
            if (!ScenarioEngine.instance.actor.GetSystemOptionClone().isAlreadyRead) {
                return false;
            }
            string script = SaveData.autosave.script;
            int sep = script.LastIndexOf(".");
            // The key is built from the autosave script with its last extension stripped.
            string key = Plugin.FilenameFlag.PREFFIX + (sep < 0 ? script : script.Substring(0, sep));
            int readPage;
            // e.g. a flag of "5" with page 6 counts as unread and stops skip, while page 5 counts
            // as read. A missing or non-numeric flag also counts as unread.
            if (SaveData.system.flags.ContainsKey(key) && int.TryParse(SaveData.system.flags[key], out readPage)) {
                return readPage < SaveData.autosave.page;
            }
            return true;
        }
    }
    #endregion

    /// <summary>
    /// 表示中の画像ファイル名
    /// </summary>
    public static string[] GetTextureNames() {
        // Only the values are returned, in no guaranteed order.
        return instance.textureNames.Values.ToArray();
    }

    public static void SetTextureName(string layer, string filename) {
        instance.textureNames[layer] = filename;
    }

    public static bool EqualTextureName(string layer, string filename) {
        string name;
        // An unknown layer gives false.
        return instance.textureNames.TryGetValue(layer, out name) && name == filename;
    }

    /// <summary>
    /// 今の文字色で文章を一文字ずつのCharacterにする
    /// </summary>
    public static List<Character> CreateCharacters(string text) {
        // The temporary colour wins while it is enabled.
        return CreateCharacters(text, isTempTextColor ? tempTextColor : textColor);
    }

    public static List<Character> CreateCharacters(string text, Color color) {
        var characters = new List<Character>();
        // The result is truncated to int: 24 × 1.5 gives 36, and 25 × 0.5 = 12.5 gives 12.
        int size = (int)(Setting.text.size * fontSizeCoefficient);
        // Iterates UTF-16 chars, so a surrogate pair becomes two Characters.
        foreach (char c in text) {
            // Cell width and height come from Setting and are not scaled by the coefficient.
            characters.Add(Character.Create(c.ToString(), size, Setting.text.cellWidth, Setting.text.cellHeight, false, color));
        }
        return characters;
    }
}
}
