/*
 * Base for flowchart pieces: it holds a chapter record and id and turns the chapter's line codes
 * into active line objects. UpdateView stores the data, then for each line code activates the
 * close object of every matching LineTable. It also activates the open object when that code is in
 * the cleared list. Finally, ConvertLine merges code combinations into junction pieces. A code may
 * hold several parts joined by colons, and each part is matched on its own. GetClearLineList is
 * virtual so FlowLine can apply its own rule. It runs once per matching line object and again in
 * ConvertLine, and each call searches the scene for FlowchartSceneManager.
 */
using UnityEngine;
using System.Collections.Generic;
using MiniJSON;

public abstract class FlowObject : MonoBehaviour
{
	/// <summary>
	/// パーツの高さ
	/// </summary>
	public const int PARTS_HEIGT = 180;
	
	/// <summary>
	/// Top scale close line sprite.
	/// </summary>
	private const string TOP_SCALE_CLOSE_LINE_SPRITE = "selectionbefore_line_4";
	
	/// <summary>
	/// Bottom scale close line.
	/// </summary>
	private const string BOTTOM_SCALE_CLOSE_LINE_SPRITE = "selectionbefore_line_5";
	
	/// <summary>
	/// Top scale open line.
	/// </summary>
	private const string TOP_SCALE_OPEN_LINE_SPRITE = "selected_line_4";
	
	/// <summary>
	/// Bottom scale open line.
	/// </summary>
	private const string BOTTOM_SCALE_OPEN_LINE_SPRITE = "selected_line_5";
	
	/// <summary>
	/// ライン情報
	/// </summary>
	[System.Serializable]
	public class LineTable {
		/// <summary>
		/// Code compared with each colon part of a line code, such as T or BLX; ConvertLine reads
		/// only lineObjects[0], so every table whose id it names needs at least one entry.
		/// </summary>
		public string id;
		public LineObject[] lineObjects;
	}
	
	/// <summary>
	/// ライン情報
	/// </summary>
	[System.Serializable]
	public class LineObject {
		/// <summary>
		/// Activated only when its table's code appears in the cleared list, and deactivated by
		/// ConvertLine when merged into a junction.
		/// </summary>
		public GameObject open;
		/// <summary>
		/// Activated for any code listed on the chapter, cleared or not.
		/// </summary>
		public GameObject close;
	}
	
	/// <summary>
	/// ライン情報群
	/// </summary>
	[SerializeField]
	protected LineTable[] lineTables;

	/// <summary>
	/// デバッグボタン
	/// </summary>
	[SerializeField]
	protected GameObject debugButton;
	
	/// <summary>
	/// 章情報
	/// </summary>
	protected Obnedor.FlowchartData.Chapter chapterData;

	/// <summary>
	/// フローチャートオブジェクトのID
	/// </summary>
	protected string id;
		
	/// <summary>
	/// ビュー更新
	/// </summary>
	public virtual void UpdateView(string id, Obnedor.FlowchartData.Chapter data) {
		// Both fields must be set before the line loop, because SetLineColor, GetClearLineList and
		// ConvertLine read chapterData and subclasses read id.
		this.id = id;
		chapterData = data;
		
		foreach (string line in chapterData.line) {
			UpdateLine(line);
		}
		ConvertLine();
	}
	
	/// <summary>
	/// ライン状態の更新
	/// </summary>
	private void UpdateLine(string line) {
		// ライン情報の検索
		foreach (LineTable lineTable in lineTables) {
			// The split is repeated for every table, so a code like TL:T drives both the TL and
			// the T tables.
			string[] lr = line.Split(':');
			foreach (string target in lr) {
				if(target == lineTable.id) {
					//ラインセット
					foreach (LineObject lineObject in lineTable.lineObjects) {
						
						// スケールを設定
						lineObject.close.SetActive(true);
						
						// ラインの色を設定
						SetLineColor(lineTable.id, lineObject.open);
					}
				}
			}
		}
	}

	/// <summary>
	/// Lineの状態を分解して複雑な状態もみれるようにする
	/// </summary>
	private void ConvertLine()
	{
		// Each flag records whether a part equal to T, TL, TR, B, BR, or BL or BLX appears
		// anywhere in the chapter's line codes; BL and BLX are treated as the same side.
		bool isTl = false;
		bool isTr = false;
		bool isT = false;
		bool isBr = false;
		bool isBlOrBlx = false;
		bool isB = false;		
				
		foreach (string line in this.chapterData.line) 
		{
			string[] lineArray = line.Split(':');
			foreach (string target in lineArray) 
			{
				if (target == "T") 
				{
					isT = true;
				}
				
				if (target == "TL") 
				{
					isTl = true;
				}
				
				if (target == "TR") 
				{
					isTr = true;
				}

				if (target == "B") 
				{
					isB = true;
				}
				
				if (target == "BL") 
				{
					isBlOrBlx = true;
				}

				if (target == "BLX") 
				{
					isBlOrBlx = true;
				}
				
				if (target == "BR") 
				{
					isBr = true;
				}
			}			
		}
		
		// With both TL and TR present, they are replaced by one junction: TC when T is also
		// present, hiding the plain T piece, and TT otherwise. TL and TR are hidden either way, so
		// T, TL and TR give TC alone.
		if (isTl && isTr) 
		{
			foreach (LineTable lineTable in this.lineTables) 
			{
				if (isT) 
				{
					if (lineTable.id == "TC") 
					{
						lineTable.lineObjects[0].close.SetActive(true);
					}
					
					if (lineTable.id == "T") 
					{
						lineTable.lineObjects[0].close.SetActive(false);
					}
				} 
				else 
				{
					if (lineTable.id == "TT") 
					{
						lineTable.lineObjects[0].close.SetActive(true);
					}
				}
				
				if (lineTable.id == "TL") 
				{
					lineTable.lineObjects[0].close.SetActive(false);
				}
				
				if (lineTable.id == "TR") 
				{
					lineTable.lineObjects[0].close.SetActive(false);
				}
			}
		} 
		else if ((isT && isTl) || (isT && isTr)) 
		{
			foreach (LineTable lineTable in this.lineTables) 
			{
				if (isT && isTl) 
				{
					if (lineTable.id == "TTL") 
					{
						lineTable.lineObjects[0].close.SetActive(true);
					}
					
					if (lineTable.id == "TL") 
					{
						lineTable.lineObjects[0].close.SetActive(false);
					}
				}
				
				if (isT && isTr) 
				{
					if (lineTable.id == "TTR") 
					{
						lineTable.lineObjects[0].close.SetActive(true);
					}
					
					if (lineTable.id == "TR") 
					{
						lineTable.lineObjects[0].close.SetActive(false);
					}
				}
				
				if (lineTable.id == "T") 
				{
					lineTable.lineObjects[0].close.SetActive(false);
				}
			}
		}
		
		// The second family mirrors the first with BC, BT, BTL and BTR, and both BL and BLX pieces
		// are hidden as the one side.
		if (isBlOrBlx && isBr) 
		{
			foreach (LineTable lineTable in this.lineTables) 
			{
				if (isB) 
				{
					if (lineTable.id == "BC") 
					{
						lineTable.lineObjects[0].close.SetActive(true);
					}
					
					if (lineTable.id == "B") 
					{
						lineTable.lineObjects[0].close.SetActive(false);
					}
				} 
				else 
				{
					if (lineTable.id == "BT") 
					{
						lineTable.lineObjects[0].close.SetActive(true);
					}
				}
				
				if (lineTable.id == "BL") 
				{
					lineTable.lineObjects[0].close.SetActive(false);
				}
				
				if (lineTable.id == "BLX") 
				{
					lineTable.lineObjects[0].close.SetActive(false);
				}
				
				if (lineTable.id == "BR") 
				{
					lineTable.lineObjects[0].close.SetActive(false);
				}
			}
		} 
		else if ((isB && isBlOrBlx) || (isB && isBr)) 
		{
			foreach (LineTable lineTable in this.lineTables) 
			{
				if (isB && isBlOrBlx) 
				{
					if (lineTable.id == "BTL") 
					{
						lineTable.lineObjects[0].close.SetActive(true);
					}
					
					if (lineTable.id == "BL") 
					{
						lineTable.lineObjects[0].close.SetActive(false);
					}
					
					if (lineTable.id == "BLX") 
					{
						lineTable.lineObjects[0].close.SetActive(false);
					}
				}
				
				if (isB && isBr) 
				{
					if (lineTable.id == "BTR") 
					{
						lineTable.lineObjects[0].close.SetActive(true);
					}
					
					if (lineTable.id == "BR") 
					{
						lineTable.lineObjects[0].close.SetActive(false);
					}
				}
				
				if (lineTable.id == "B") 
				{
					lineTable.lineObjects[0].close.SetActive(false);
				}
			}
		}

		//クリアしたラインの正しい配置を考える

		// クリアしたラインを取得
		List<string> clearLineList = this.GetClearLineList();

		//クリアしたライン状態
		bool isClearedTl = false;
		bool isClearedTr = false;
		bool isClearedT = false;
		bool isClearedBr = false;
		bool isClearedBlOrBlx = false;
		bool isClearedB = false;
		
		foreach (string line in clearLineList) 
		{
			string[] lineArray = line.Split(':');
			foreach (string target in lineArray) 
			{
				if (target == "T") 
				{
					isClearedT = true;
				}
				
				if (target == "TL") 
				{
					isClearedTl = true;
				}
				
				if (target == "TR") 
				{
					isClearedTr = true;
				}
				
				if (target == "B") 
				{
					isClearedB = true;
				}
				
				if (target == "BL") 
				{
					isClearedBlOrBlx = true;
				}
				
				if (target == "BLX") 
				{
					isClearedBlOrBlx = true;
				}
				
				if (target == "BR") 
				{
					isClearedBr = true;
				}
			}			
		}
			
		// The same merge runs on the open objects using only cleared codes, so a junction opens
		// only when its cleared codes form that combination. For example, TL and TR drawn with
		// only TL cleared shows the TT close object plus the TL open object.
		if (isClearedTl && isClearedTr) 
		{
			foreach (LineTable lineTable in lineTables) 
			{
				if (isClearedT) 
				{
					if (lineTable.id == "TC") 
					{
						lineTable.lineObjects[0].open.SetActive(true);
					}
					
					if (lineTable.id == "T") 
					{
						lineTable.lineObjects[0].open.SetActive(false);
					}
				} 
				else 
				{
					if (lineTable.id == "TT") 
					{
						lineTable.lineObjects[0].open.SetActive(true);
					}
				}
				
				if (lineTable.id == "TL") 
				{
					lineTable.lineObjects[0].open.SetActive(false);
				}
				
				if (lineTable.id == "TR") 
				{
					lineTable.lineObjects[0].open.SetActive(false);
				}
			}
		} 
		else if ((isClearedT && isClearedTl) || (isClearedT && isClearedTr)) 
		{
			foreach (LineTable lineTable in this.lineTables) 
			{
				if (isClearedT && isClearedTl) 
				{
					if (lineTable.id == "TTL") 
					{
						lineTable.lineObjects[0].open.SetActive(true);
					}
					
					if (lineTable.id == "TL") 
					{
						lineTable.lineObjects[0].open.SetActive(false);
					}
				}
				
				if (isClearedT && isClearedTr) 
				{
					if (lineTable.id == "TTR") 
					{
						lineTable.lineObjects[0].open.SetActive(true);
					}
					
					if (lineTable.id == "TR") 
					{
						lineTable.lineObjects[0].open.SetActive(false);
					}
				}
				
				if (lineTable.id == "T") 
				{
					lineTable.lineObjects[0].open.SetActive(false);
				}
			}
		}
		
		if (isClearedBlOrBlx && isClearedBr) 
		{
			foreach (LineTable lineTable in lineTables) 
			{
				if (isClearedB) 
				{
					if (lineTable.id == "BC") 
					{
						lineTable.lineObjects[0].open.SetActive(true);
					}
					
					if (lineTable.id == "B") 
					{
						lineTable.lineObjects[0].open.SetActive(false);
					}
				} 
				else 
				{
					if (lineTable.id == "BT") 
					{
						lineTable.lineObjects[0].open.SetActive(true);
					}
				}
				
				if (lineTable.id == "BL") 
				{
					lineTable.lineObjects[0].open.SetActive(false);
				}
				
				if (lineTable.id == "BLX") 
				{
					lineTable.lineObjects[0].open.SetActive(false);
				}
				
				if (lineTable.id == "BR") 
				{
					lineTable.lineObjects[0].open.SetActive(false);
				}
			}
		} 
		else if ((isClearedB && isClearedBlOrBlx) || (isClearedB && isClearedBr)) 
		{
			foreach (LineTable lineTable in lineTables) 
			{
				if (isClearedB && isClearedBlOrBlx) 
				{
					if (lineTable.id == "BTL") 
					{
						lineTable.lineObjects[0].open.SetActive(true);
					}
					
					if (lineTable.id == "BL") 
					{
						lineTable.lineObjects[0].open.SetActive(false);
					}
					
					if (lineTable.id == "BLX") 
					{
						lineTable.lineObjects[0].open.SetActive(false);
					}
				}
				
				if (isClearedB && isClearedBr) 
				{
					if (lineTable.id == "BTR") 
					{
						lineTable.lineObjects[0].open.SetActive(true);
					}
					
					if (lineTable.id == "BR") 
					{
						lineTable.lineObjects[0].open.SetActive(false);
					}
				}
				
				if (lineTable.id == "B") 
				{
					lineTable.lineObjects[0].open.SetActive(false);
				}
			}
		}
	}

	/// <summary>
	/// 章が解放済みかどうか
	/// クリアしていなくても表示できるケースがあるので独自に判定する
	/// </summary>
	/// <returns><c>true</c>, if opened chapter was ised, <c>false</c> otherwise.</returns>
	protected bool IsOpenedChapter(int flag)
	{
		//フラグが入っているかどうかで判定する
		return flag > 0;
	}
	
	/// <summary>
	/// ラインの色を設定
	/// </summary>
	protected virtual void SetLineColor(string target, GameObject line) {
		
		// クリアしたラインを取得
		List<string> clearLine = GetClearLineList();
		// ラインの色を設定
		foreach (string clearLineStr in clearLine) {
			// It only ever activates, so an uncleared line's open object keeps whatever active
			// state it already had.
			string[] br = clearLineStr.Split(':');
			foreach (string str in br) {
				if(str == target) {
					line.SetActive(true);
				}
			}
		}
	}
	
	/// <summary>
	/// クリアしたラインの情報を取得
	/// </summary>
	/// <returns>The clear line list.</returns>
	protected virtual List<string> GetClearLineList() {
		
		// Returns the line codes of links that count as cleared, in link order; it may contain the
		// same code more than once.
		List<string> clearLine = new List<string>();
		
		// フローチャートデータを取得
		FlowchartSceneManager mainSceneManager = FindObjectOfType<FlowchartSceneManager>();
		Obnedor.FlowchartData data = mainSceneManager.Flowchart.FlowchartData;
		
		// クリアしたラインを取得
		for (int i = 0; i < chapterData.link.Count; i++) {
			// Links whose id is missing from the chapter table are skipped. link and line are
			// parallel, so line[i] is the code drawn toward link i.
			if(data.chapter.ContainsKey (chapterData.link[i])) {
				Obnedor.FlowchartData.Chapter chapter = data.chapter[chapterData.link[i]];

				//章判定
				if(chapterData.link[i].IndexOf("cp") != -1) {
					// ロック解除状態を判定
					bool clear = IsOpenedChapter(chapterData.flag) && IsOpenedChapter(chapter.flag);
					if (clear) {
						clearLine.Add(chapterData.line[i]);
					}
				} 
				//ダミー判定
				else if(!string.IsNullOrEmpty(chapter.dummyFlag)) 
				{
					// ゲームルートデータを取得
					Obnedor.DataManager dataManager = Obnedor.DataManager.GetDataManager();
					Obnedor.GameRootData gameRootData = dataManager.gameRootData;

					// A dummy link is judged through the first entry of that record's own link
					// list: this chapter must be opened and the dummy flag must be set. That first
					// link has to exist in the chapter table, or the indexer throws.
					Obnedor.FlowchartData.Chapter linkedChapter = data.chapter[chapter.link[0]];

					// ロック解除状態を判定
					bool clear = IsOpenedChapter(linkedChapter.flag) && gameRootData.IsFlagExist(chapter.dummyFlag);
					if (clear) {
						// Links that neither contain cp nor carry a dummy flag are never reported
						// as cleared.
						clearLine.Add(chapterData.line[i]);
					}
				}
			}
		}
		
		return clearLine;
	}
}
