/*
 * Scrolls one line of text leftward across a 450-unit panel, recycling labels as they leave.
 * UpdateView must run first: it creates the first label and reads the speed and start tags from
 * the text. It puts that label in the list only when a speed tag is present. Update then moves
 * every listed label each frame, drops the leftmost once it is fully past the left edge, and
 * spawns a copy at the right edge once the last label's right end is inside the panel.
 */
using UnityEngine;
using System.Collections.Generic;

using Obnedor.UniLib;

/// <summary>
/// テロップ
/// </summary>
public class Ticker : MonoBehaviour
{
	/// <summary>
	/// パネルの幅
	/// </summary>
	private const float PANEL_WIDTH = 450f;

	/// <summary>
	/// テロップの移動速度
	/// </summary>
	private const float TICKER_MOVE_SPEED = 80f;

	/// <summary>
	/// テロップラベルプレハブ名
	/// </summary>
	private const string TICKER_LABEL_PREFAB_PATH = "Prefabs/Title/TickerLabel";

	/// <summary>
	/// テキスト
	/// </summary>
	private string text;

	/// <summary>
	/// 移動速度
	/// </summary>
	private float moveSpeed;

	/// <summary>
	/// ラベルリスト
	/// </summary>
	private List<UILabel> lists = new List<UILabel>();

    /// <summary>
    /// 毎フレーム呼ばれている
    /// </summary>
	private void Update()
	{
		if (lists.Count == 0)
		{
			return;
		}
		
		foreach (UILabel label in lists)
		{
			var pos = label.transform.localPosition;
			// At speed 80 and a 0.5 second frame, each label moves 40 units left.
			pos.x -= moveSpeed * Time.deltaTime;
			label.transform.localPosition = pos;
		}

		//左端を超えたか判定
		if (-lists[0].width >= lists[0].transform.localPosition.x)
		{
			Destroy(lists[0].gameObject);
			lists.RemoveAt(0);
		}

		//次のが表示可能か判定
		float checkPosX = lists[lists.Count -1].transform.localPosition.x + lists[lists.Count -1].width;
		// For example, the last label at x 300 with width 100 ends at 400, which is below 450, so
		// a new label is added.
		if (checkPosX < PANEL_WIDTH)
		{
			lists.Add(CreateLabel());
		}
	}

	/// <summary>
	/// ラベルを生成する
	/// </summary>
	private UILabel CreateLabel()
	{
		UILabel label = ObnedorTools.CreateFromResourcePrefabInParent<UILabel>(TICKER_LABEL_PREFAB_PATH, gameObject);

		label.transform.localPosition = new Vector3(PANEL_WIDTH, label.transform.localPosition.y, 0f);

		label.text = text;
		
		return label;
	}

	/// <summary>
	/// 表示情報を更新する
	/// </summary>
	public void UpdateView(string text)
	{
		UILabel label = ObnedorTools.CreateFromResourcePrefabInParent<UILabel>(TICKER_LABEL_PREFAB_PATH, gameObject);
		this.text = text.Replace("\\n", "\n");

		// A label with no speed tag stays static and never enters the list, so Update leaves it
		// alone.
		if (ApplyTicker(label))
		{
			lists.Add(label);
		}

		ApplyStart(label);
	}

	/// <summary>
	/// 流れるとしたらフラグを立てる
	/// </summary>
	private bool ApplyTicker(UILabel label)
	{
		bool isMove = false;

		label.transform.localPosition = new Vector3( 0f, label.transform.localPosition.y, 0 );

		if (text.IndexOf( "(a)" ) != -1)
		{
			label.transform.localPosition = new Vector3(PANEL_WIDTH, label.transform.localPosition.y, 0);
			moveSpeed = TICKER_MOVE_SPEED;
			text = text.Replace("(a)", string.Empty);
			isMove = true;
		}
		else
		{
			//(a1)(a2)(a3) が入っていたら移動スピードを変更する
			for (int i = 0; i < 3; ++i)
			{
				string speedTag = string.Format("(a{0})", i + 1);
				if (text.IndexOf(speedTag) != -1)
				{
					label.transform.localPosition = new Vector3(PANEL_WIDTH, label.transform.localPosition.y, 0);
					// The first matching tag wins: (a1) gives 80, (a2) 100 and (a3) 120.
					moveSpeed = TICKER_MOVE_SPEED + i * 20;
					text = text.Replace(speedTag, string.Empty);
					isMove = true;
					break;
				}
			}
		}

		label.text = text;

		return isMove;
	}

	/// <summary>
	/// テキストの表示位置を調整する
	/// </summary>
	private bool ApplyStart(UILabel label)
	{
		bool isMove = false;

		int startScIndex = text.IndexOf("(s");

		if (startScIndex != -1)
		{
			// For "(s4)Hello", the digits between "(s" and ")" parse to 4, the tag is removed and
			// four spaces are put before the label text. The stored text keeps no spaces, so
			// labels spawned later by CreateLabel start without them.
			int endEsIndex = text.IndexOf(")", startScIndex);
			startScIndex += "(s".Length;
			endEsIndex -= 1;
			
			int start = 0;
			int.TryParse(text.Substring(startScIndex, System.Math.Max(0, endEsIndex - startScIndex + 1)), out start);
			text = text.Replace(string.Format("(s{0})", start), string.Empty );

			string space = string.Empty;
			for (int i = 0; i < start; ++i)
			{
				space += " ";
			}

			label.text = text.Insert(0, space);
			isMove = true;
		}
		else
		{
			label.text = text;
		}

		return isMove;
	}
}
