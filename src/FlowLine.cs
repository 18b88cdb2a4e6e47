/*
 * Draws a connector piece of the flowchart, using FlowObject's line layout but its own rule for
 * which lines count as cleared. Its link list is read in pairs. A pair's line codes are reported
 * cleared only when both linked chapters exist and are opened. When the piece has a dummy flag,
 * that flag must also be set in the game root data.
 */
using UnityEngine;
using System.Collections.Generic;
using MiniJSON;

public class FlowLine : FlowObject
{
	/// <summary>
	/// 開
	/// </summary>
	[SerializeField]
	protected GameObject openLineB;

	/// <summary>
	/// 閉
	/// </summary>
	[SerializeField]
	protected GameObject closeineB;
	
	/// <summary>
	/// ビュー更新
	/// </summary>
	public override void UpdateView(string id, Obnedor.FlowchartData.Chapter data) {
		base.UpdateView(id, data);
	}
	
	/// <summary>
	/// Same matching as FlowObject.SetLineColor, but driven by this class's pairwise cleared list.
	/// </summary>
	protected override void SetLineColor(string target, GameObject line) {

		// クリアしたラインを取得
		List<string> clearLine = GetClearLineList();
		// ラインの色を設定
		foreach (string clearLineStr in clearLine) {
			string[] br = clearLineStr.Split(':');
			foreach (string str in br) {
				if(str == target) {
					line.SetActive(true);
				}
			}
		}
	}

	public void OnClearButton(){
	}
	
	public void OnResetButton(){
	}
	
	/// <summary>
	/// クリアしたラインの情報を取得
	/// </summary>
	/// <returns>The clear line list.</returns>
	protected override List<string> GetClearLineList() {
		
		List<string> clearLine = new List<string>();
		
		// フローチャートデータを取得
		FlowchartSceneManager mainSceneManager = FindObjectOfType<FlowchartSceneManager>();
		Obnedor.FlowchartData data = mainSceneManager.Flowchart.FlowchartData;

		int lineIndex = 0;
		// Steps two links at a time: links [a, b, c, d] form pairs (a, b) and (c, d), while an odd
		// tail such as [a, b, c] leaves a one-link pair that can never reach a count of 2.
		for(lineIndex = 0; lineIndex < chapterData.link.Count; lineIndex += 2) {
		int chapterIndex = 0;
			for (int i = 0; i < 2; ++i) {
				if(chapterData.link.Count > (lineIndex + i) && data.chapter.ContainsKey (chapterData.link[lineIndex + i])) {
					Obnedor.FlowchartData.Chapter chapter = data.chapter[chapterData.link[lineIndex + i]];
					bool clear = IsOpenedChapter(chapter.flag);
					if(clear) {
						chapterIndex++;
					}
				}
			}

			// ChapterIndex が2ならライン表示処理へ
			Obnedor.DataManager dataManager = Obnedor.DataManager.GetDataManager();
			Obnedor.GameRootData gameRootData = dataManager.gameRootData;
			bool isDummyLine = !string.IsNullOrEmpty(chapterData.dummyFlag);
			bool isShow = !isDummyLine || (isDummyLine && gameRootData.IsFlagExist(chapterData.dummyFlag));
			if(chapterIndex == 2 && isShow) {
				// クリアしたラインを格納
				for (int i = 0; i < 2; ++i) {
					if(chapterData.link.Count > (lineIndex + i)) {
						// Line codes are read at the same indexes as the pair's links, so line
						// needs an entry for each link position.
						clearLine.Add(chapterData.line[lineIndex + i]);
					}
				}
			}
		}

		return clearLine;
	}
}
