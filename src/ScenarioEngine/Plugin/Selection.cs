/*
 * Builds a multiple-choice menu from a run of commands. A command with "def" sets how many choices
 * follow and which selection setting to use, and each later command adds one choice until that
 * count is reached. Do then puts one prefab per choice on a new front layer, lays them out as a
 * centered grid and waits for a touch. FinishSelection, called back by the picked choice, records
 * its index, tears the menu down and then either loads that choice's script or jumps to a label.
 * Skip replays the same run without showing anything and follows the recorded index.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

namespace ScenarioEngine.Plugin
{
	public class Selection : Plugin
	{
		/// <summary>
		/// Autosave flag key for the index of the last picked choice: FinishSelection writes it and
		/// Skip reads it back to take the same branch.
		/// </summary>
		public const string LAST_SELECT = "selection_lastselected";
		/// <summary>
		/// Prefix of the system flag checked for each choice's script; a value above zero turns
		/// that choice yellow.
		/// </summary>
		public const string PREFFIX = "ps_";
		
		/// <summary>
		/// Choice count expected by the current definition; items fills up until its count equals
		/// this, then both are reset.
		/// </summary>
		private int maxSelectionCount = 0;
		private List<Item> items = new List<Item>();
		private Layer frontLayer = null;
		private Setting.Selection selectionInfo = null;
		/// <summary>
		/// Last system option passed to Do, reused when FinishSelection and Skip drive the
		/// GotoLabel and SetImage plugins.
		/// </summary>
		private Actor.SystemOption sysOpt = default;
		
		
		public Selection(Actor actor) : base(actor)
		{
			
		}
		
		public override void Skip(Dictionary<string, string> option, Actor.SystemOption systemOption)
		{
			// defが含まれている場合はコマンドの定義
			if (option.ContainsKey("def")) {
				maxSelectionCount = Convert.ToInt32(option["def"]);
				return;
			}
			
			Item item = new Item();
			if (option.ContainsKey("script")) {
				item.nextFile = option["script"];
			} else {
				item.nextFile = string.Empty;
			}
			
			item.text = string.Empty;
			item.color = Color.white;
			items.Add(item);
			
			if (items.Count != maxSelectionCount) {
				return;
			}
			
			// バックアップのセーブデータに記録されたインデックスが存在するか調べる
			int index = 0;
			// Without a recorded flag, index stays 0 and the first choice is followed.
			if (SaveData.autosave.flags.ContainsKey(LAST_SELECT)) {
				index = Obnedor.UniLib.ObnedorTools.CheckToInt(SaveData.autosave.flags[LAST_SELECT], 0);
			}
			
			// シナリオファイルをnextFileに設定する
			string nextfile = items[index].nextFile;
			maxSelectionCount = 0;
			items.Clear();
			// A choice with no script jumps to a label in the current script, chosen by index: 0
			// to "-", 1 to "*", 2 to "/".
			if (string.IsNullOrEmpty(nextfile)) {
				string[] labels = new string[]{ "-", "*", "/" };
				Dictionary<string, string> skipTmpOption = new Dictionary<string, string>();
				
				// 背景の次のコマンドが定義されていないとき、
				// ロード直後は初期画像の背景が、ロードを行った直後は前枠画像が表示される問題の対応
				skipTmpOption["def"] = string.Empty;
				skipTmpOption["sourceCommand"] = "ex";
				skipTmpOption["op"] = "0";
				skipTmpOption["l"] = "TextBack";
				SetImage setimage = new SetImage(actor);
				setimage.Skip(skipTmpOption, sysOpt);
				actor.AddSkipCallback(setimage);
				
				skipTmpOption = new Dictionary<string, string>();
				skipTmpOption["def"] = labels[index];
				skipTmpOption["sourceCommand"] = "go";
				GotoLabel goto_label = new GotoLabel(actor);
				goto_label.Skip(skipTmpOption, sysOpt);
				actor.AddSkipCallback(goto_label);
				return;
			}
			
			actor.NextScript(nextfile);
			
		}
		
		public override void Do(Dictionary<string, string> option, Actor.SystemOption systemOption)
		{
			sysOpt = systemOption;
			// defが含まれている場合はコマンドの定義
			if (option.ContainsKey("def")) {
				SetSelectionInfo(option);
				return;
			}
			
			StartSelection(option);
		}
		
		private void SetSelectionInfo(Dictionary<string, string> option)
		{
			maxSelectionCount = Convert.ToInt32(option["def"]);
			string name = string.Empty;
			if (option.ContainsKey("name")) {
				name = option["name"];
			} else {
				// Without a "name", the setting named "def" is used; if there is none, name is
				// left at the last setting's name.
				foreach (Setting.Selection setting in Setting.selection) {
					name = setting.name;
					if (setting.name.Equals("def")) {
						break;
					}
				}
			}
			// There is no break, so with duplicate names the last match wins.
			foreach (Setting.Selection setting in Setting.selection) {
				if (setting.name.Equals(name)) {
					selectionInfo = setting;
				}
			}
			if (selectionInfo == null) {
				throw new ScenarioEngineException("selection name is undefined!");
			}
			
			frontLayer = LayerManager.CreateFrontLayer();
			Debugger.Log("selection name is", name);
		}
		
		private void StartSelection(Dictionary<string, string> option)
		{
			Item item = new Item();
			if (option.ContainsKey("script")) {
				item.nextFile = option["script"];
			} else {
				item.nextFile = string.Empty;
			}
			
			item.text = option["txt"].Replace("<r>", "\n");
			item.color = Color.white;
			
			if (!string.IsNullOrEmpty(item.nextFile)) {
				int sep = item.nextFile.LastIndexOf(".");
				// The flag key is the prefix plus the script path up to its last dot, e.g.
				// "ch1/a.txt" gives "ps_ch1/a".
				string scName = PREFFIX + (sep < 0 ? item.nextFile : item.nextFile.Substring(0, sep));
				if (SaveData.system.flags.ContainsKey(scName)) {
					if (int.Parse(SaveData.system.flags[scName]) > 0) {
						item.color = Color.yellow;
					}
				}
			}
			
			string prefabName = selectionInfo.prefabName;
			item.selection = Utility.InstantiatePrefabFromResource<global::ScenarioEngine.Selection>(prefabName, frontLayer.gameObject);
			items.Add(item);
			frontLayer.AddChild(item.selection);
			
			if (items.Count != maxSelectionCount) {
				return;
			}
			
			// Script analysis stays stopped until FinishSelection calls StartAnalyzeWithTouch.
			actor.StopAnalyzeUntilTouch();
			
			Rect rect = Setting.rectForCentering;
			int colCount = selectionInfo.numOfColumn;
			// Rows round up for a partial last row: 5 choices in 2 columns give 5/2 = 2, plus 1
			// for the remainder, so 3 rows.
			int rowCount = maxSelectionCount / selectionInfo.numOfColumn;
			if (selectionInfo.numOfColumn != 1) {
				rowCount += (maxSelectionCount % colCount) > 0 ? 1: 0;
			}
			
			// -1 marks the grid origin as not yet set; it is computed from the first item's size
			// and padding.
			float left = -1.0f;
			float top = -1.0f;
			
			int rowindex = 0;
			int colindex = 0;
			
			for (int i = 0; i < maxSelectionCount; ++i) {
				Item sel = items[i];
				float paddingX = sel.selection.padding.x;
				float paddingY = sel.selection.padding.y;
				float width = sel.selection.width;
				float height = sel.selection.height;
				
				if (left < 0.0f) {
					// Centers the grid in the rect: with x 0, width 600, two 200-wide columns and
					// padding 20, the grid is 420 wide and left is 90. top subtracts because rows
					// go down in negative y.
					left = rect.x + (rect.width - ((width * colCount) + (paddingX * (colCount - 1))))/2.0f;
					top = rect.y - (rect.height - ((height * rowCount) + (paddingY * (rowCount - 1))))/2.0f;
				}
				
				float newx = left + ((width + paddingX) * colindex);
				float newy = top - ((height + paddingY) * rowindex);
				
				sel.selection.vec2 = new Vector2(newx, newy);
				StartSelection(sel, i);
				
				colindex++;
				if (colindex == colCount) {
					colindex = 0;
					rowindex++;
				}
			}
		}
		
		private void StartSelection(Item item, int number)
		{
			// Each callback captures its own index, so FinishSelection knows which choice was
			// picked.
			item.selection.OnStartSelection(frontLayer, item.text, item.color, () => {FinishSelection(number);}, maxSelectionCount, number);
		}
		
		private void FinishSelection(int number)
		{
			SaveData.autosave.flags[LAST_SELECT] = number.ToString();
			
			// 選択肢が選択された場合
			foreach (Item item in items) {
				item.selection.OnEndSelection();
			}

			// The script is read before items is cleared; the reset lets the next definition start
			// clean.
			string nextfile = items[number].nextFile;
			maxSelectionCount = 0;
			items.Clear();
			LayerManager.RemoveLayer(frontLayer);
			frontLayer = null;
			selectionInfo = null;
			if (string.IsNullOrEmpty(nextfile)) {
				string[] labels = new string[]{ "-", "*", "/" };
				Dictionary<string, string> skipOption = new Dictionary<string, string>();
				skipOption["def"] = labels[number];
				skipOption["sourceCommand"] = "go";
				GotoLabel goto_label = new GotoLabel(actor);
				goto_label.Do(skipOption, sysOpt);
				actor.StartAnalyzeWithTouch();
				return;
			}
			
			actor.NextScript(nextfile);
			actor.StartAnalyzeWithTouch();
		}
		
		private class Item
		{
			public Item()
			{
				
			}
			
			public string text
			{
				get; set;
			}
			
			public Color color
			{
				get; set;
			}
			
			public string nextFile
			{
				get; set;
			}
			
			public global::ScenarioEngine.Selection selection
			{
				get; set;
			}
		}
	}
}
