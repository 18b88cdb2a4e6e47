using System.Collections.Generic;
using UnityEngine;

namespace ScenarioEngine
{
/// <summary>
/// 画面に出すデバッグ用の文字ログ。
/// GameMainのTextVRAMListのラベルに付けておくと、そのラベルに最新の行を表示する。
/// </summary>
public class TextVRAM : MonoBehaviour {
    private const int MAX_LINES = 20;
    private static List<string> lines = new List<string>();

    /// <summary>
    /// 一行追加する
    /// </summary>
    public static void addText(string text) {
        Debug.Log("TextVRAM: " + text);
        lines.Add(text);
        if (lines.Count > MAX_LINES) {
            lines.RemoveAt(0);
        }
    }

    private void Update() {
        var label = GetComponent<UILabel>();
        if (label != null) {
            label.text = string.Join("\n", lines.ToArray());
        }
    }
}
}
