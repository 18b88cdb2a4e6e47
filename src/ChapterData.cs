/*
 * Builds a fixed list of chapter entries whose titles and descriptions come from localization
 * keys. It then marks chapters as cleared by looking up numbered clear flags in the data manager's
 * game flags. The constructor must run before SetChapCleared, which walks Lists by index and pairs
 * entry i with the flag suffix i+1.
 */
using System.Collections.Generic;
using UnityEngine;
using Obnedor;

/// <summary>
/// チャプター管理情報
/// </summary>
public class ChapterData
{
    public const int chaptercount = 8;
    public const string CLEARFLGBASE = "clear_cp";

    public ChapterData()
    {
        // チャプタを定義
        Lists = new List<Data>();
        // 仮のフラグ名
        string flgTitle = string.Empty;
        string flgDescription = string.Empty;
        // 仮のフラグ
        bool flgCleared = false;
        bool flgIsDisplay = true;

        for (int i = 0; i < chaptercount; i++)
        {
            // Only the final iteration sets this to false, and it is never set back, so the last
            // chapter (index 7 when chaptercount is 8) is the only hidden entry.
            if (i == chaptercount - 1)
            {
                flgIsDisplay = false;
            }
            // Keys are two-digit and one-based: i = 0 gives "chap_no_01" and "chap_title_01".
            flgTitle = "chap_no_" + string.Format("{0:00}", i + 1);
            flgDescription = "chap_title_" + string.Format("{0:00}", i + 1);
            Lists.Add(new Data()
            {
                id = i,
                name = Localization.Get(flgTitle),
                description = Localization.Get(flgDescription),
                text = string.Empty,
                isCleared = flgCleared,
                isDisplay = flgIsDisplay,
            });
        }
    }

    public List<Data> Lists { get; set; }

    public void SetChapCleared(DataManager dataManager)
    {
        // データマネージャからクリアフラグを探してセットする
        // フラグの名前
        string flgValue = string.Empty;
        for (int i = 0; i < Lists.Count; i++)
        {
            Data chapter = Lists[i];
            // For example, i = 2 gives the flag key "clear_cp03".
            flgValue = CLEARFLGBASE + string.Format("{0:00}", i + 1);

            // A missing key leaves the chapter unchanged, and a value that is not an integer makes
            // int.Parse throw. A value of zero or below does not clear the chapter, and nothing
            // here sets isCleared back to false.
            if (dataManager.gameRootData.Flags.ContainsKey(flgValue) && int.Parse(dataManager.gameRootData.Flags[flgValue]) > 0)
            {
                chapter.isCleared = true;
            }
            Lists[i] = chapter;
        }
    }
    public class Data
    {
        public int id;
        public string name;
        public string description;
        public string text;
        public bool isCleared;
        public bool isDisplay;
    }
}
