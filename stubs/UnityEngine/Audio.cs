// Stand-in for UnityEngine (Unity engine API): AudioClip, AudioSource, AudioListener (state only, no sound).
using System;
using System.IO;

namespace UnityEngine
{
	public class AudioClip : Object
	{
		public float length { get; private set; }

		/// <summary>A clip named after the file; the length is read from a WAV header, else 0.</summary>
		internal static AudioClip FromFile(string name, string file)
		{
			try { return FromBytes(name, File.ReadAllBytes(file)); }
			catch (IOException) { return FromBytes(name, new byte[0]); }
		}
		internal static AudioClip FromBytes(string name, byte[] d)
		{
			var clip = new AudioClip();
			clip.name = name;
			if (d.Length > 44 && d[0] == 'R' && d[1] == 'I' && d[2] == 'F' && d[3] == 'F')
			{
				int byteRate = BitConverter.ToInt32(d, 28);
				for (int i = 12; i + 8 <= d.Length; )
				{
					int size = BitConverter.ToInt32(d, i + 4);
					if (d[i] == 'd' && d[i + 1] == 'a' && d[i + 2] == 't' && d[i + 3] == 'a') { if (byteRate > 0) clip.length = size / (float)byteRate; break; }
					i += 8 + size + (size & 1);
				}
			}
			return clip;
		}
	}

	public class AudioSource : Behaviour
	{
		bool playing, paused;
		float startTime, pausedAt;
		int playFrame;

		public AudioClip clip { get; set; }
		public float volume { get; set; } = 1f;
		public bool loop { get; set; }
		public bool mute { get; set; }

		/// <summary>Playing from Play until the clip's length has passed (loops keep playing); with no clip nothing plays.</summary>
		public bool isPlaying
		{
			get
			{
				if (!playing || paused || clip == null) return false;
				return loop || Time.frameCount == playFrame || Time.time - startTime < clip.length;
			}
		}
		public float time
		{
			get
			{
				if (!playing) return 0f;
				float t = (paused ? pausedAt : Time.time) - startTime;
				float len = clip != null ? clip.length : 0f;
				return len > 0 ? (loop ? t % len : Math.Min(t, len)) : 0f;
			}
			set { startTime = Time.time - value; }
		}

		public void Play()
		{
			playing = true; paused = false;
			startTime = Time.time; playFrame = Time.frameCount;
		}
		public void Stop() { playing = false; paused = false; }
		public void Pause()
		{
			if (!playing || paused) return;
			paused = true; pausedAt = Time.time;
		}
		/// <summary>
		/// This plays nothing here. In Unity, PlayOneShot sounds the clip once at this source's
		/// volume times volumeScale, without changing clip.
		/// </summary>
		public void PlayOneShot(AudioClip clip) { }
		public void PlayOneShot(AudioClip clip, float volumeScale) { }
	}

	public class AudioListener : Behaviour { }
}
