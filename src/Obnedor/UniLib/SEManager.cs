/*
 * Plays sound effects through one lazily added AudioSource; PlayOneShot lets clips overlap on that
 * source, and the mute flag silences all of them.
 */
using UnityEngine;

namespace Obnedor.UniLib
{
	/// <summary>
	/// 効果音の再生管理
	/// </summary>
	public class SEManager : MonoBehaviour
	{
		private AudioSource _source;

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

		/// <summary>trueで消音</summary>
		public bool muteFlag
		{
			get { return source.mute; }
			set { source.mute = value; }
		}

		/// <summary>
		/// 効果音を鳴らす（重ねて鳴らせる）
		/// </summary>
		public void PlaySE(AudioClip clip)
		{
			source.PlayOneShot(clip);
		}
	}
}
