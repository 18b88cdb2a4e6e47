/*
 * Turns a response of news items, stored under the index keys "0", "1" and onward, into a list of
 * News entries. CreateTestData fills the same list with generated entries instead.
 */
using System;
using System.Collections.Generic;
using Obnedor.UniLib;

namespace Obnedor
{
	public class MainNews : ApiDataBase
	{
		public List<News> NewsList
		{
			get;
			private set;
		}

		public MainNews()
		{
			NewsList = new List<News>();
		}

		public MainNews(MFRequestData requestData) :base( requestData )
		{
			NewsList = new List<News>();
			SetData(data);
		}


		public void SetData(Dictionary<string, object> data)
		{

			for (var i =0; i< data.Count;++i)
			{

				// Every index from 0 to Count-1 must exist. Line breaks in the message become
				// spaces, so "A\nB" is stored as "A B".
				var datas = data[i.ToString()].ToSimpleDictionary();

				NewsList.Add(new News()
				{
					newsId = datas["news_id"].ToInt(),
					subject = datas["subject"].ToString(),
					message = datas["message"].ToString().Replace('\n', ' '),
					releaseTime = datas["release_time"].ToString(),
					url = datas["url"].ToString()
				});
			}
		}

		public void CreateTestData()
		{
			var newsCount = UnityEngine.Random.Range(10, 20);
			// All test entries share one timestamp in yyyyMMddHHmmss form. Integer ranges exclude
			// the upper bound, so the year is 2000 to 2014 and the month is 1 to 11.
			var releaseTime = string.Format( "{0:D4}{1:D2}{2:D2}{3:D2}{4:D2}{5:D2}", UnityEngine.Random.Range(2000, 2015), UnityEngine.Random.Range(1, 12), UnityEngine.Random.Range(1, 28), UnityEngine.Random.Range(0, 23), UnityEngine.Random.Range(0, 59), UnityEngine.Random.Range(0, 59) );
			for (var i = 0; i < newsCount; ++i)
			{
				var message = "Message\n" + "----------------------";
				NewsList.Add(new News
				{
					newsId = i,
					subject = "subject",
					message = message,
					releaseTime = releaseTime,
					url = string.Empty
				});
			}
		}

		// お知らせ情報
		public class News
		{
			/// <summary>
			/// お知らせID
			/// </summary>
			public int newsId;
			
			/// <summary>
			/// サーバから配布された「お知らせタイトル」
			/// </summary>
			public  string subject;
			
			/// <summary>
			/// サーバから配布された「お知らせ本文」
			/// </summary>
			public string message;
			
			/// <summary>
			/// サーバから配布された「お知らせの掲載開始日時」(yyyymmddhhmmss)
			/// </summary>
			public string releaseTime;

			public string url;
		}
	}

}
