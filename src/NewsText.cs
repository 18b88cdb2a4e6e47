using UnityEngine;
using System.Collections.Generic;
using Obnedor;

using Obnedor.UniLib;

/// <summary>
/// ニュースのテキスト
/// </summary>
[RequireComponent(typeof(UIGrid))]
public class NewsText : MonoBehaviour
{
	/// <summary>
	/// プレハブパス情報
	/// </summary>
	private const string FRAME_PREFAB_PATH = "Prefabs/Title/Ticker";

	/// <summary>
	/// 可視情報
	/// </summary>
	[SerializeField]
	private UIWidget widget;

	/// <summary>
	/// お知らせ情報
	/// </summary>
	private MainNews.News news;

	/// <summary>
	/// お知らせプロパティ
	/// </summary>
	public MainNews.News News
	{
		get { return news; }
		// Each assignment adds one Ticker per line, and existing tickers are not removed.
		set { news = value; UpdateView(); }
	}

	/// <summary>
	/// ニュースリスト
	/// </summary>
	List<Ticker> lists = new List<Ticker>();

	/// <summary>
	/// 表示情報の更新
	/// </summary>
    private void UpdateView()
    {
		// A literal backslash-n in the message counts as a line break, the same rule InfoView uses
		// to work out row height.
		string lineFeedEscapeString = news.message.Replace("\\n", "\n");
		string[] lines = lineFeedEscapeString.Split(new char[]{ '\n' });
		foreach (string line in lines)
		{
			CreateLine(line);
		}
	}

	/// <summary>
	/// テロップ生成メソッド
	/// </summary>
	private Ticker CreateLine(string text)
	{
		UIGrid grid = GetComponent<UIGrid>();
		Ticker ticker = ObnedorTools.CreateFromResourcePrefabInParent<Ticker>(FRAME_PREFAB_PATH, grid.gameObject);
		lists.Add(ticker);

		// The grid repositions after every add, so each ticker takes its slot before its text is
		// set.
		grid.Reposition();

		ticker.UpdateView(text);

		return ticker;
	}

	/// <summary>
	/// 表示を隠す
	/// </summary>
	public void Hide()
	{
		// Without a widget, neither the alpha nor the ticker state changes.
		if (widget == null)
		{
			return;
		}

		//透過度を変更して非表示にする。0:透明 1:非透明
		widget.alpha = 0;

		//Tickerの動作を止める
		foreach (Ticker tk in lists)
		{
			tk.enabled = false;
		}
		
	}
	
	/// <summary>
	/// 表示する
	/// </summary>
	public void Show()
	{
		if (widget == null)
		{
			return;
		}
		
		widget.alpha = 1;
		
		//Tickerの動作を再開
		foreach (Ticker tk in lists)
		{
			tk.enabled = true;
		}
	}
}
