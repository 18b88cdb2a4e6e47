using System.Collections.Generic;
using ScenarioEngine.Plugin;

namespace ScenarioEngine {
    /// <summary>
    /// Keeps a bounded log of shown page text, fed by two actor plugins registered in Initialize.
    /// </summary>
    public class History : BaseComponent {
        public struct Item {
            public string name;
            public string text;

            public Item(string name, string text) {
                this.name = name;
                this.text = text;
            }
        }

        public List<Item> items = new List<Item>();

        public History() {
        }

        public virtual void Initialize() {
            var actor = Singleton<ScenarioEngine>.instance.actor;
            // The page text is read from the current text layer here, so this hook must run while
            // the layer still holds the page's characters.
            actor.RegisterPrePlugin("PageClear", SaveOnPageClear, false);
            actor.RegisterPostPlugin("MultiText", SaveOnMultiText, false);
        }

        private void SaveOnPageClear(Dictionary<string, string> option) {
            var layer = LayerManager.GetCurrentTextLayer<TextLayer>();
            var text = TextInLayer(layer);

            var nameLayer = LayerManager.GetCurrentNameLayer<TextLayer>();
            var name = TextInLayer(nameLayer);

            // A page with no text is not recorded, even if the name layer has text.
            var hasText = !string.IsNullOrEmpty(text);
            if(!hasText) {
                return;
            }
            Add(name, text);
        }

        private void SaveOnMultiText(Dictionary<string, string> option) {
            if(MultiText.IsSkip(option)) {
                return;
            }

            if(!MultiText.IsStart(option)) {
                return;
            }

            // Only the start of a MultiText is logged, with no name, and only when it differs from
            // the newest entry, so a repeated start adds nothing.
            if(items.Count == 0 || !items[items.Count - 1].text.Equals(option["def"])) {
                Add(string.Empty, option["def"]);
            }

        }

        private void Add(string name, string text) {
            // Oldest entry is dropped first. With historyLength 3 and items a, b, c, adding d
            // leaves b, c, d.
            if(items.Count >= Setting.historyLength) {
                items.RemoveAt(0);
            }
            items.Add(new Item(name, text));
        }

        /// <summary>
        /// Rebuilds plain text from positioned characters. A new line starts when y moves more than
        /// twice textShakeWidth from the current line, so shaking text stays on one line. With
        /// textShakeWidth 2, y 100 then 103 stay together and 105 breaks. A line also breaks once
        /// it holds more than numOfLine characters: with numOfLine 20, each line gets 21.
        /// </summary>
        private string TextInLayer(TextLayer layer) {
            // An empty layer gives an empty string, which SaveOnPageClear then skips.
            if(layer.characters.Count == 0) {
                return string.Empty;
            }

            var result = string.Empty;
            var fontPerLine = Setting.text.numOfLine;
            var fontFilled = 0;
            var nowY = (int)layer.characters[0].y;
            foreach(var chara in layer.characters) {
                var lineY = (int)chara.y;
                if(lineY > nowY + StateController.textShakeWidth * 2 || lineY < nowY - StateController.textShakeWidth * 2) {
                    result += "\n" + chara.chara;
                    fontFilled = 1;
                    nowY = lineY;
                }
                else {
                    if(fontFilled > fontPerLine) {
                        result += "\n" + chara.chara;
                        fontFilled = 1;
                        nowY = lineY;
                    }
                    else {
                        result += chara.chara;
                        fontFilled++;
                    }
                }
            }
            return result;
        }
    }
}
