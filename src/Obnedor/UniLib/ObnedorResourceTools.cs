/*
 * Static helpers that read text or audio from disk, or text from Resources, returning null when
 * the file or asset is missing, and that create directories.
 */
using UnityEngine;
using System.IO;

namespace Obnedor.UniLib
{
	/// <summary>
	/// ファイル・Resourcesの読み込みツール
	/// </summary>
	public static class ObnedorResourceTools
	{
		/// <summary>
		/// テキストファイルを読み込む。ファイルがない場合はnull
		/// </summary>
		public static string ReadTextFile(string path)
		{
			if(!File.Exists(path))
			{
				return null;
			}
			return File.ReadAllText(path);
		}

		/// <summary>
		/// Resourcesからテキストを読み込む。ない場合はnull
		/// </summary>
		public static string LoadResourceText(string path)
		{
			TextAsset asset = Resources.Load<TextAsset>(path);
			if(asset == null)
			{
				return null;
			}
			return asset.text;
		}

		/// <summary>
		/// サウンドファイルを読み込む。ファイルがない場合はnull
		/// </summary>
		public static AudioClip ReadAudioClip(string path)
		{
			if(!File.Exists(path))
			{
				return null;
			}
			WWW www = new WWW("file://" + path);
			while(!www.isDone)
			{
			}
			return www.audioClip;
		}

		/// <summary>
		/// ディレクトリを作成する（途中のディレクトリも作成、既にあれば何もしない）
		/// </summary>
		public static void CreateDirectory(string path)
		{
			if(!Directory.Exists(path))
			{
				Directory.CreateDirectory(path);
			}
		}
	}
}
