using UnityEngine;
using System.Collections;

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
		private const float FADE_OUT_TIME = 1.0f;

		private AudioSource _source;
		private Coroutine fadeOut;
		private float fadeStartVolume;

		private AudioSource source
		{
			get
			{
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
			CancelFadeOut();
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
		/// 停止する。fadeがtrueなら音量を下げてから停止する
		/// </summary>
		public void StopBGM(bool fade)
		{
			if(fade && source.isPlaying)
			{
				if(fadeOut == null)
				{
					fadeOut = StartCoroutine(FadeOut());
				}
				return;
			}
			CancelFadeOut();
			source.Stop();
		}

		private IEnumerator FadeOut()
		{
			fadeStartVolume = source.volume;
			for(float t = 0f; t < FADE_OUT_TIME; t += Time.deltaTime)
			{
				source.volume = fadeStartVolume * (1f - t / FADE_OUT_TIME);
				yield return null;
			}
			source.Stop();
			source.volume = fadeStartVolume;
			fadeOut = null;
		}

		private void CancelFadeOut()
		{
			if(fadeOut != null)
			{
				StopCoroutine(fadeOut);
				source.volume = fadeStartVolume;
				fadeOut = null;
			}
		}
	}
}

// DataManager.cs が using している名前空間（サウンド関連の型は Obnedor.UniLib に置いている）
namespace Obnedor.UniLib.Audio
{
}
