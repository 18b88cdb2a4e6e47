/*
 * Builds a list of gallery entries from a response whose data holds one nested object per entry
 * under the keys "0", "1", "2" and so on. The base constructor stores the dictionary, and SetData
 * then copies each entry's nine fields into a GalleryData as strings.
 */
using UnityEngine;
using System.Collections.Generic;
using Obnedor.UniLib;



namespace Obnedor
{
	public class GalleryList : ApiDataBase
	{
		
		public List<GalleryData> GallersDatas
		{
			get;
			private set;
		}

		public GalleryList()
		{
			GallersDatas = new List<GalleryData>();
		}

		public GalleryList(MFRequestData requestData) :base( requestData )
		{
			GallersDatas = new List<GalleryData>();
			SetData(data);
		}


		public void SetData(Dictionary<string, object> data)
		{
			
			// The keys must be consecutive indices starting at "0". With data.Count equal to 3,
			// the loop reads "0", "1" and "2", and a missing index throws KeyNotFoundException.
			for (var i =0; i< data.Count;++i)
			{
				
				var datas = data[i.ToString()].ToSimpleDictionary();
				
				GallersDatas.Add(new GalleryData()
				{
					gallery_id = datas["gallery_id"].ToString(),
					thumbnail_file = datas["thumbnail_file"].ToString(),
					sample_file = datas["sample_file"].ToString(),
					openflg = datas ["openflg"].ToString (),
					dlflg = datas ["dlflg"].ToString (),
					url = datas ["url"].ToString (),
					title = datas["title"].ToString(),
					text = datas["text"].ToString(),
					opentext = datas["opentext"].ToString()
				});
			}
		}
		
		/// <summary>
		/// GalleryList
		/// </summary>
		public class GalleryData
		{
			/// <summary>
			/// ギャラリーID
			/// </summary>
			public string gallery_id;
			
			/// <summary>
			/// サムネール画像URL
			/// </summary>
			public string  thumbnail_file;
			
			/// <summary>
			/// 配信画像URL
			/// </summary>
			public string sample_file;
			
			/// <summary>
			/// 公開フラグ
			/// </summary>
			public string openflg;
		
			/// <summary>
			/// ダウンロードフラグ
			/// </summary>
			public string dlflg;

			/// <summary>
			/// リンク
			/// </summary>
			public string url;
			
			/// <summary>
			/// タイトル
			/// </summary>
			public string title; 
			
			/// <summary>
			/// ギャラリー詳細
			/// </summary>
			public string text;
			
			/// <summary>
			/// 公開要項
			/// </summary>
			public string opentext;

			/// <summary>
			/// Sets every field to an empty string so that no field is left null.
			/// </summary>
			public void Init()
			{
				gallery_id = thumbnail_file = sample_file = openflg = dlflg = url = title = text =
					opentext = string.Empty;
			}
		}
	}

}
