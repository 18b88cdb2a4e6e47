/*
 * Holds one resume point in script playback: chapter, paragraph, script file, page, last shown
 * text, a time string and a flags dictionary. Chapter, paragraph and page are kept in EntangledInt
 * wrappers behind properties. Values change through setSavePosition or copy, and both ask the
 * DataManager singleton to write save data, so initParameters and a successful
 * setDictionaryObjects also request a write when a manager exists. getDictionaryObjects and
 * setDictionaryObjects convert to and from a string-keyed dictionary using the public key
 * constants. ChapterInfo separately holds a chapter title and lists of paragraph titles and files.
 */
using System.Collections.Generic;
using UnityEngine;
using Obnedor.UniLib;
using MiniJSON;

/*
 * データ保存を行う
 */
namespace Obnedor
{
    //継続用データ
    [System.Serializable]
    public class ContinueData : SaveDataBase
    {
        private const string TOP_CHAPTER = "chapter";           //チャプター
        public const string CHAPTER = "chapter";                //チャプター
        public const string SUBCHAPTER = "paragraph";           //節
        public const string FLAGS = "flags";                    //フラグたち
        public const string FILENAME = "script";                //再生していたファイル
        public const string PAGE = "page";                      //何行目
        public const string LASTTEXT = "title";                 //最後の原稿
        public const string DATETEXT = "time";                  //月日時分形式の文字

        /// <summary>
        /// Backing stores for Chapter, SubChapter and Page; the properties read and write their
        /// Value, so all three must be created in initParameters before any property is used.
        /// </summary>
        private EntangledInt _Chapter;
        private EntangledInt _SubChapter;
        private EntangledInt _Page;
        
        public int no;

        public ContinueData()
        {
            initParameters();
        }

        public int Chapter
        {
            get
            {
                return _Chapter.Value;
            }
            private set
            {
                _Chapter.Value = value;
            }
        }

        public int SubChapter
        {
            get
            {
                return _SubChapter.Value;
            }
            private set
            {
                _SubChapter.Value = value;
            }
        }

        public string Filename { get; private set; }

        public int Page
        {
            get
            {
                return _Page.Value;
            }
            private set
            {
                _Page.Value = value;
            }
        }

        public string LastText { get; private set; }
        public string DateText { get; private set; }
        public Dictionary<string, string> Flags { get; private set; }

        //初期化
        public override void initParameters()
        {
            _Chapter = new EntangledInt();
            _SubChapter = new EntangledInt();
            _Page = new EntangledInt();
            // "0" is the marker that isInitialized tests for; setSavePosition below stores "0"
            // again, so a fresh object reports not initialized until a real time string is saved.
            DateText = "0";
            // Default start point: chapter 1, paragraph 1, page 0 (which setSavePosition turns
            // into 1) and an empty flag set. Because fileWrite defaults to true, this also
            // requests a save write when a DataManager exists.
            setSavePosition(1, 1, "cp1/0000.txt", 0, "はじめから", "0", new Dictionary<string, string>());
            Debug.Log("savedata initialized");
        }

        //確認
        public bool isInitialized()
        {
            // Returns false only while DateText is exactly "0"; any other value, including null,
            // counts as initialized.
            if (string.Equals(DateText, "0"))
            {
                return false;
            }
            return true;
        }

        public override Dictionary<string, object> getDictionaryObjects()
        {
            // Guards against backing fields that were never created; initParameters then resets
            // every value to the defaults and may request a save write.
            if (_Chapter == null)
            {
                initParameters();
            }
            var result = new Dictionary<string, object>();
            result[CHAPTER] = Chapter;
            result[SUBCHAPTER] = SubChapter;
            result[FILENAME] = Filename;
            result[PAGE] = Page;
            result[LASTTEXT] = LastText;
            result[DATETEXT] = DateText;
            // The dictionary reference is stored, so the caller sees the same Flags object this
            // instance holds.
            result[FLAGS] = Flags;
            return result;
        }

        public override void setDictionaryObjects(Dictionary<string, object> dic)
        {
            if (dic == null)
            {
                return;
            }
            // All seven keys must be present; if any one is missing, the call does nothing and the
            // current values stay.
            if (dic.ContainsKey(CHAPTER) && dic.ContainsKey(SUBCHAPTER) && dic.ContainsKey(FILENAME) && dic.ContainsKey(PAGE) && dic.ContainsKey(LASTTEXT) && dic.ContainsKey(DATETEXT) && dic.ContainsKey(FLAGS))
            {
                var flagsDictionary = new Dictionary<string, string>();
                // If the flags value is not a Dictionary<string, object>, an empty flag set is
                // stored. A flag value that is not a string or null throws on the cast below.
                Dictionary<string, object> serializedFlags = dic[FLAGS] as Dictionary<string, object>;
                if (serializedFlags != null)
                {
                    foreach (KeyValuePair<string, object> keyValuePair in serializedFlags)
                    {
                        flagsDictionary.Add(keyValuePair.Key, (string)(keyValuePair.Value));
                    }
                }
                // Numbers go through ObnedorTools.ToInt with 0 as its second argument, and
                // setSavePosition then turns a page of 0 into 1. The file name and last text are
                // cast to string, while the time value uses ToString, so a null time throws.
                setSavePosition(
                    ObnedorTools.ToInt(dic[CHAPTER], 0),
                    ObnedorTools.ToInt(dic[SUBCHAPTER], 0),
                    (string)dic[FILENAME],
                    ObnedorTools.ToInt(dic[PAGE], 0),
                    (string)dic[LASTTEXT],
                    dic[DATETEXT].ToString(),
                    flagsDictionary);
            }

            //旧タイプデータは読み込まれない
        }

        /// <summary>
        /// Assigns every field at once and, unless fileWrite is false, asks the DataManager
        /// singleton to write the save file. The flags dictionary is stored by reference.
        /// </summary>
        public void setSavePosition(int chapter, int subchapter, string filename, int page, string lasttext, string datetext, Dictionary<string, string> flags, bool fileWrite = true)
        {
            // A page of 0 becomes 1, so this method never stores page 0; negative pages are kept
            // as they are.
            if (page == 0)
            {
                page = 1;
            }

            Chapter = chapter;
            SubChapter = subchapter;
            Filename = filename;
            Page = page;
            LastText = lasttext;
            DateText = datetext;
            Flags = flags;

            //保存
            //データの上書き
            if (fileWrite && DataManager.GetDataManager() != null)
            {
                DataManager.GetDataManager().WriteSaveData();
            }
        }

        //とりあえず全コピー
        public void copy(ContinueData cd)
        {
            Chapter = cd.Chapter;
            SubChapter = cd.SubChapter;
            Filename = cd.Filename;
            Page = cd.Page;
            LastText = cd.LastText;
            DateText = cd.DateText;
            // Flags is rebuilt entry by entry, so later adds or removes on cd.Flags do not reach
            // this object. A null cd.Flags throws here.
            var flagsDictionary = new Dictionary<string, string>();
            foreach (KeyValuePair<string, string> flag in cd.Flags)
            {
                flagsDictionary.Add(flag.Key, flag.Value);
            }
            Flags = flagsDictionary;

            // Unlike setSavePosition, this call has no null check on GetDataManager, so it throws
            // when no manager exists.
            DataManager.GetDataManager().WriteSaveData();
        }
    }

    // 各章の構成
    [System.Serializable]
    public class ChapterInfo
    {
        public string ChapterTitle;
        public List<string> ParagraphTitle;     // 章に含まれる節のTitle
        public List<string> ParagraphFile;      // 章に含まれる節の対応するファイル名
        /// <summary>
        /// Both lists start empty rather than null.
        /// </summary>
        public ChapterInfo()
        {
            ParagraphTitle = new List<string>();
            ParagraphFile = new List<string>();
        }
    }
}
