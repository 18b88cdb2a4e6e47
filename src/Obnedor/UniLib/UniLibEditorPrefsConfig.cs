/*
 * Reads a switch stored as an int in PlayerPrefs; a missing key defaults to 0 and gives false, and
 * any nonzero value means true.
 */
using UnityEngine;

namespace Obnedor.UniLib
{
	/// <summary>
	/// 制作環境ごとの設定（その端末の設定として保存される）
	/// </summary>
	public static class UniLibEditorPrefsConfig
	{
		private const string KEY_IS_DOWNLOAD_RESOURCE = "UniLib.IsDownloadResource";

		/// <summary>
		/// 制作環境でもリソースをダウンロードして使うか
		/// </summary>
		public static bool IsDownloadResource
		{
			get { return PlayerPrefs.GetInt(KEY_IS_DOWNLOAD_RESOURCE, 0) != 0; }
		}
	}
}
