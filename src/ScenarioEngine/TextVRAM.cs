using UnityEngine;

namespace ScenarioEngine
{
/// <summary>
/// デバッグ用の文字ログ。一行ずつログに出す。
/// </summary>
public class TextVRAM : MonoBehaviour {
    /// <summary>
    /// 一行追加する
    /// </summary>
    public static void addText(string text) {
        // The prefix sets these lines apart from other Debug.Log output in the console.
        Debug.Log("TextVRAM: " + text);
    }
}
}
