using UnityEngine;


namespace Obnedor
{
	//Jsonで取ってくる
	[System.Serializable]
	public class GallerySavedata 
	{
		/// <summary>
		/// タイトルリスト
		/// </summary>
		public string titleList;
		
		/// <summary>
		/// テキストリスト
		/// </summary>
		public string textList;
		
		/// <summary>
		/// 公開要項リスト
		/// </summary>
		public string opentextList;
		
		/// <summary>
		/// 画像ファイル名リスト
		/// </summary>
		public string imageList;	
		
		/// <summary>
		/// 外部用画像ファイル名リスト
		/// </summary>
		public string imageList2;

		/// <summary>
		/// 画像に紐づくURL
		/// </summary>
		public string UrlList;

		/// <summary>
		/// 公開フラグリスト
		/// </summary>
		public string LockList;
		
	}

}
