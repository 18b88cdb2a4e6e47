/*
 * Plays background music through one AudioSource that it adds to its own GameObject on first use;
 * volume and mute pass straight through to that source. StartBGM loads the clip from Resources by
 * enum name and either keeps a matching track playing or restarts with that clip.
 */
using UnityEngine;

namespace Obnedor.UniLib
{
	/// <summary>
	/// BGMの再生管理（Resources/Sound/BGM/種類名 のクリップをループ再生する）
	/// </summary>
	public class BGMManager : MonoBehaviour
	{
		/// <summary>
		/// BGMの種類
		/// </summary>
		public enum BGMType
		{
			Title,
		}

		private const string BGM_PATH = "Sound/BGM/";

		private AudioSource _source;

		private AudioSource source
		{
			get
			{
				// Lazily added, so the AudioSource exists only after the first member that touches
				// source.
				if(_source == null)
				{
					_source = gameObject.AddComponent<AudioSource>();
				}
				return _source;
			}
		}

		/// <summary>音量（0～1）</summary>
		public float volume
		{
			get { return source.volume; }
			set { source.volume = value; }
		}

		/// <summary>trueで消音</summary>
		public bool muteFlag
		{
			get { return source.mute; }
			set { source.mute = value; }
		}

		/// <summary>
		/// 最初から再生する
		/// </summary>
		public void PlayBGM(BGMType type, bool loop)
		{
			StartBGM(type, loop, true);
		}

		/// <summary>
		/// 再生する。同じBGMが再生中ならrestartがtrueのときだけ最初から再生し直す
		/// </summary>
		public void StartBGM(BGMType type, bool loop, bool restart)
		{
			AudioClip clip = Resources.Load<AudioClip>(BGM_PATH + type.ToString());
			// PlayBGM passes restart as true, so it never takes this early exit.
			if(!restart && source.isPlaying && source.clip == clip)
			{
				source.loop = loop;
				return;
			}
			source.Stop();
			source.clip = clip;
			source.loop = loop;
			source.Play();
		}

		/// <summary>
		/// 停止する（呼び出し側はいつも fade に false を渡す）
		/// </summary>
		public void StopBGM(bool fade)
		{
			source.Stop();
		}
	}
}
