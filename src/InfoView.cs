/*
 * Shows the app version and a formatted member ID, and stacks one NewsText per news item downward
 * inside a scroll view. Assigning MainStatus refreshes the labels. MainNews must be set before
 * PreCreateNews builds the rows hidden; ShowNews reveals them later.
 */
using UnityEngine;
using System.Collections.Generic;
using Obnedor;

using Obnedor.UniLib;

/// <summary>
/// お知らせ表示ビュー
/// </summary>
public class InfoView : MonoBehaviour
{
	/// <summary>
	/// 基本行数
	/// </summary>
	private const int BASE_ROW_COUNT = 1;

	/// <summary>
	/// 行の高さ
	/// </summary>
	private const int ROW_HEIGHT = 20;

	/// <summary>
	/// プレハブパス情報
	/// </summary>
	private const string FRAME_PREFAB_PATH = "Prefabs/Title/NewsText";

	/// <summary>
	/// バージョン表示ラベル
	/// </summary>
	[SerializeField]
	private UILabel versionLabel;

	/// <summary>
	/// 生成のScrollview
	/// </summary>
    [SerializeField]
    private UIScrollView scrollView;

	/// <summary>
	/// 会員IDラベル
	/// </summary>
	[SerializeField]
	private UILabel memberIDLabel;


	/// <summary>
	/// お知らせ情報
	/// </summary>
	private MainNews mainNews;

	/// <summary>
	/// お知らせ情報プロパティ
	/// </summary>
	public MainNews MainNews
	{
		get { return mainNews; }
		set { mainNews = value; }
	}

	
	/// <summary>
	/// メインステータス情報
	/// </summary>
	private MainStatus mainStatus;

	/// <summary>
	/// メインステータス情報プロパティ
	/// </summary>
	public MainStatus MainStatus
	{
		get { return mainStatus; }
		// Setting the status always redraws, even when the value is unchanged.
		set { mainStatus = value; UpdateView(); }
	}


	/// <summary>
	/// 表示情報を更新する
	/// </summary>
	public void UpdateView()
	{
		versionLabel.text = string.Format("ver.{0}", ApplicationInfo.AppVersion);
		scrollView.UpdateScrollbars();

		Debug.Log("member id: " + memberIDLabel);

		if( memberIDLabel != null ){
			string code = "549832167";
			
			int id = 0;
			// If LastMemberId does not parse, TryParse leaves id at 0.
			int.TryParse( MFRequest.LastMemberId, out id );
			
			// id % 9 picks one of the nine characters of code as a leading digit. The ID is then
			// zero-padded to eight digits and split 2,3,3, so id 1234 gives "00001234", shown
			// after that digit as "00,001,234".
			int idx = id % 9;
			string useIdx = code.Substring( idx, 1 );
			string pre = string.Format("{0:D8}", id);
			memberIDLabel.text = "userID : " + useIdx + pre.Substring(0, 2) 
				+ "," + pre.Substring(2, 3) + "," + pre.Substring(5, 3);
		}
	}

	/// <summary>
	/// お知らせリスト
	/// </summary>
	private List<NewsText> lists = new List<NewsText>();

	/// <summary>
	/// 生成座標管理
	/// </summary>
	private float posY;

	/// <summary>
	/// お知らせ生成
	/// </summary>
	private void CreateList()
	{
		if (MainNews == null) return;

		foreach (MainNews.News news in MainNews.NewsList)
		{
			lists.Add(CreateNews(news));
		}
	}

	/// <summary>
	/// ニュースを生成して非表示状態にしておく
	/// </summary>
	public void PreCreateNews()
	{
		if (MainNews == null) return;

		foreach (MainNews.News news in MainNews.NewsList)
		{
			var ntext = CreateNews(news);
			// Rows are built hidden so they exist before ShowNews reveals them. Each call appends
			// to lists and keeps moving posY down.
			ntext.Hide();
			
			lists.Add(ntext);
		}
	}

	/// <summary>
	/// 生成済みのニュースを表示する
	/// </summary>
	public void ShowNews()
	{
		if (lists == null || lists.Count == 0)
		{
			return;
		}
		
		foreach (NewsText item in lists)
		{
			item.Show();
		}

		scrollView.UpdateScrollbars();
	}

	/// <summary>
	/// お知らせ生成
	/// </summary>
	private NewsText CreateNews(MainNews.News news)
    {
		NewsText obj = ObnedorTools.CreateFromResourcePrefabInParent<NewsText>(FRAME_PREFAB_PATH, scrollView.gameObject);

        //高さを計算して生成位置を調整
		string[] lines = news.message.Replace("\\n", "\n").Split(new char[] { '\n' });
        // Each literal backslash-n sequence counts as a line break. "a\nb" gives 2 rows and
        // realHeight 40, so the first row sits at y 0 and the next starts at y -40.
        int otherRowCount = lines.Length - 1;
        int rowCount = BASE_ROW_COUNT + otherRowCount;
        int realHeight = ROW_HEIGHT * rowCount;
		
        Vector3 pos = obj.transform.localPosition;
        pos.y = posY;

		posY = pos.y - realHeight;

        obj.transform.localPosition = pos;

		// Assigning News makes NewsText build its per-line tickers from the message.
		obj.News = news;

		return obj;
	}
}
