/*
 * Plays looping background music with fades and crossfades. BGMHelper wraps one AudioSource in a
 * state machine of waiting, playing, paused, fading-in and fading-out states. Each public call is
 * forwarded to the current state, which may replace helper.state, and state constructors apply the
 * audio change on entry. BGMPlayer, a singleton, keeps a current and a previous helper: when a
 * different track starts with a fade, current becomes previous and fades out while the new one
 * fades in. Its Update drives both helpers every frame, and the mute flag on the instance is
 * applied to both sources.
 */
using UnityEngine;
using System.Collections.Generic;

namespace ScenarioEngine
{
	/// <summary>
	/// BGMの1トラックをAudioSourceでループ再生・フェードさせる。
	/// </summary>
	internal class BGMHelper {
		/// <summary>
		/// 再生に使うAudioSource
		/// </summary>
		public AudioSource audioSource;
		
		/// <summary>
		/// サウンド名
		/// </summary>
		public string soundName { get; private set; }

		/// <summary>
		/// 自分の状態
		/// </summary>
		private State state;
		
		#region 操作メソッド群

		/// <summary>
		/// コンストラクタ
		/// </summary>
		/// <param name="name"></param>
		/// <param name="source"></param>
		public BGMHelper(string name, AudioSource source) {
			this.soundName = name; 
			this.audioSource = source;
			// The source must not be null here, because the WaitState constructor reads it and
			// stops the source if it is already playing.
			state = new WaitState(this);
		}

		/// <summary>
		/// 再生する
		/// </summary>
		public void Play() {
			// Unity's == reports a destroyed component as null, so after Destroy every method
			// returns here.
			if (audioSource == null) {
				return;
			}
			state.Play();
		}

		/// <summary>
		/// 再生する
		/// </summary>
		public void Play(float fadeTime) {
			if (audioSource == null) {
				return;
			}
			state.Play(fadeTime);
		}

		/// <summary>
		/// 停止する
		/// </summary>
		public void Stop() {
			if (audioSource == null) {
				return;
			}
			state.Stop();
		}

		/// <summary>
		/// 停止する
		/// </summary>
		public void Stop(float fadeTime) {
			if (audioSource == null) {
				return;
			}
			state.Stop(fadeTime);
		}

		/// <summary>
		/// 一時停止する
		/// </summary>
		public void Pause() {
			if (audioSource == null) {
				return;
			}
			state.Pause();
		}

		/// <summary>
		/// 一時停止する
		/// </summary>
		public void Pause(float fadeTime) {
			if (audioSource == null) {
				return;
			}
			state.Pause(fadeTime);
		}

		/// <summary>
		/// 停止してAudioSourceを破棄する。
		/// </summary>
		public void Destroy() {
			if (audioSource == null) {
				return;
			}
			// Moving to WaitState stops playback before the component is removed from its
			// GameObject.
			state.Stop();
			GameObject.Destroy(audioSource);
		}

		/// <summary>
		/// 更新する
		/// </summary>
		public void Update() {
			if (audioSource == null) {
				return;
			}
			// Only the fade states do per-frame work; the other states inherit the empty Update.
			state.Update();
		}

		/// <summary>
		/// フェードアウト処理がすんだかどうか
		/// </summary>
		public bool finishedFadeOut { get; internal set; }
		#endregion

		#region ステートマシン

		/// <summary>
		/// 基本ステートクラス
		/// </summary>
		private class State {
			protected BGMHelper helper;
			public State(BGMHelper helper) {
				this.helper = helper;
			}
			
			/// <summary>
			/// 再生される前に呼ばれるメソッド
			/// </summary>
			internal virtual void Play() {}
			/// <summary>
			/// 再生される前に呼ばれるメソッド
			/// </summary>
			internal virtual void Play(float fadeTime) {}
			/// <summary>
			/// 停止される前に呼ばれるメソッド
			/// </summary>
			internal virtual void Stop() {}
			/// <summary>
			/// 停止される前に呼ばれるメソッド
			/// </summary>
			internal virtual void Stop(float fadeTime) {}
			/// <summary>
			/// 一時停止する前に呼ばれるメソッド
			/// </summary>
			internal virtual void Pause() {}
			/// <summary>
			/// 一時停止する前に呼ばれるメソッド
			/// </summary>
			internal virtual void Pause(float fadeTime) {} 
			/// <summary>
			/// 更新
			/// </summary>
			internal virtual void Update() {}
		}

		/// <summary>
		/// 待機中
		/// </summary>
		private class WaitState : State {
			/// <summary>
			/// Entering the waiting state stops playback; Stop and Pause are not overridden, so
			/// they do nothing while waiting.
			/// </summary>
			public WaitState(BGMHelper helper) : base(helper) {
				if (helper.audioSource.isPlaying) {
					helper.audioSource.Stop();
				}
			}

			internal override void Play() {
				helper.state = new PlayState(helper);
			}

			internal override void Play(float fadeTime) {
				helper.state = new FadeInState(helper, fadeTime);
			}
		}

		/// <summary>
		/// 一時停止
		/// </summary>
		private class PauseState : State {
			private State previousState;

			public PauseState(BGMHelper helper) : base(helper) {
				helper.audioSource.Pause();
			}
			public PauseState(BGMHelper helper, State previous) : this (helper) {
				previousState = previous;
			}

			/// <summary>
			/// Without a remembered state, as after a fade-out that ends in Pause, a new PlayState
			/// starts at full volume. Otherwise the paused state object itself is restored, so a
			/// paused fade-in or fade-out carries on from its accumulated time.
			/// </summary>
			internal override void Play() {
				Debugger.Log("play in pause");
				if (previousState == null) {
					helper.state = new PlayState(helper);
				} else {
					helper.state = previousState;
					helper.audioSource.Play();
				}
			}

			/// <summary>
			/// FadeInState sees a source that is not playing, sets its volume to 0 and starts it.
			/// </summary>
			internal override void Play(float fadeTime) {
				helper.state = new FadeInState(helper, fadeTime);
			}

			internal override void Stop() {
				helper.state = new WaitState(helper);
			}

			internal override void Stop(float fadeTime) {
				helper.state = new FadeOutState(helper, fadeTime, FadeOutState.Next.Wait);
			}
		}

		/// <summary>
		/// 再生中
		/// </summary>
		private class PlayState : State {
			/// <summary>
			/// Volume is forced to 1, so reaching this state from a fade or a pause snaps to full
			/// level.
			/// </summary>
			public PlayState(BGMHelper helper) : base(helper) {
				helper.audioSource.volume = 1.0f;
				if (!helper.audioSource.isPlaying) {
					helper.audioSource.Play();
				}
			}

			internal override void Stop() {
				helper.state = new WaitState(helper);
			}

			internal override void Stop(float fadeTime) {
				helper.state = new FadeOutState(helper, fadeTime, FadeOutState.Next.Wait);
			}

			internal override void Pause() {
				// Passing this lets PauseState.Play restore this same state rather than build a
				// new one.
				helper.state = new PauseState(helper, this);
			}

			internal override void Pause(float fadeTime) {
				// A faded pause first fades to silence, then enters PauseState without a
				// remembered state.
				helper.state = new FadeOutState(helper, fadeTime, FadeOutState.Next.Pause);
			}
		}

		/// <summary>
		/// フェードイン中
		/// </summary>
		private class FadeInState : State {
			private float fadeTime = 0;
			private float startVolume;
			private float deltaTime;
			/// <summary>
			/// If the source is already playing, as when leaving a fade-out, volume is not zeroed
			/// here, but the first Update sets it near 0 through the Lerp below.
			/// </summary>
			public FadeInState(BGMHelper helper, float fadeTime) : base(helper) {
				this.fadeTime = fadeTime;
				if (!helper.audioSource.isPlaying) {
					helper.audioSource.volume = 0.0f;
					helper.audioSource.Play();
				}
			}

			internal override void Stop() {
				helper.state = new WaitState(helper);
			}

			internal override void Stop(float fadeTime) {
				helper.state = new FadeOutState(helper, fadeTime, FadeOutState.Next.Wait);
			}

			internal override void Pause() {
				helper.state = new PauseState(helper, this);
			}

			internal override void Pause(float fadeTime) {
				helper.state = new FadeOutState(helper, fadeTime, FadeOutState.Next.Pause);
			}

			/// <summary>
			/// Lerp clamps its factor to 0..1. With fadeTime 2, the volume is 0.25 after 0.5 s, and
			/// once the total reaches 2 the state becomes PlayState at volume 1.
			/// </summary>
			internal override void Update() {
				deltaTime += Time.deltaTime;
				helper.audioSource.volume = Mathf.Lerp(0.0f, 1.0f, deltaTime / fadeTime);
				if (deltaTime >= fadeTime) {
					Debugger.Log("sound fadein finish!");
					helper.state = new PlayState(helper);
				}
			}
		}

		/// <summary>
		/// フェードアウト中
		/// </summary>
		private class FadeOutState : State {
			public enum Next {
				Pause,
				Wait
			};

			/// <summary>
			/// Stop(fadeTime) and Pause(fadeTime) are not overridden, so during a fade-out they are
			/// ignored and the original Next target stands.
			/// </summary>
			private Next next;
			private float fadeTime = 0;
			private float deltaTime;
			private float startVolume;

			public FadeOutState(BGMHelper helper, float fadeTime, Next next) : base(helper) {
				this.fadeTime = fadeTime;
				this.next = next;
				// Fading starts from the present level: after a fade-in cut at 0.4, volume goes
				// from 0.4 down to 0.
				startVolume = helper.audioSource.volume;
			}

			internal override void Play() {
				helper.state = new PlayState(helper);
			}

			internal override void Play(float fadeTime) {
				helper.state = new FadeInState(helper, fadeTime);
			}

			internal override void Stop() {
				helper.state = new WaitState(helper);
			}

			internal override void Pause() {
				helper.state = new PauseState(helper, this);
			}

			internal override void Update() {
				deltaTime += Time.deltaTime;
				// With startVolume 0.8 and fadeTime 2, the volume is 0.4 after 1 s.
				helper.audioSource.volume = Mathf.Lerp(startVolume, 0.0f, deltaTime / fadeTime);
				if (deltaTime >= fadeTime) {
					Debugger.Log("sound fadeout finish!");
					// This flag is never cleared, so BGMPlayer.Play() no longer resumes this
					// helper once its fade-out has ended.
					helper.finishedFadeOut = true;
					if (next == Next.Wait) {
						helper.state = new WaitState(helper);
					} else if (next == Next.Pause) {
						helper.state = new PauseState(helper);
					}
				}
			}
		}
		#endregion
	}

	/// <summary>
	/// BGM(複数トラック)を鳴らすクラス
	/// </summary>
	public class BGMPlayer : Singleton<BGMPlayer> {
		/// <summary>
		/// ミュートフラグ
		/// </summary>
		public static bool mute {
			get { 
				return isMute;
			}
			// Applies to both existing sources; sources created later take isMute in GetAudio.
			set {
				isMute = value;
				if (current != null) {
					current.audioSource.mute = isMute;
				}
				if (previous != null) {
					previous.audioSource.mute = isMute;
				}
			}
		}

		/// <summary>
		/// BGMの設定のデータ
		/// </summary>
		[SerializeField] private BGMInfo[] _bgmInfos;

		/// <summary>
		/// BGMの設定のデータ
		/// </summary>
		[System.Serializable] public class BGMInfo {
			/// <summary>
			/// BGM名
			/// </summary>
			public string name;
			/// <summary>
			/// ファイル名
			/// </summary>
			public string filename;
			/// <summary>
			/// コンストラクタ
			/// </summary>
			public BGMInfo(string name, string filename) {
				this.name = name;
				this.filename = filename;
			}
		}

		/// <summary>
		/// bgmInfosのプロパティ
		/// </summary>
		private static BGMInfo[] bgmInfos { get { return instance._bgmInfos; } }
		/// <summary>
		/// Maps a registered BGM name to its file name; filled in Awake.
		/// </summary>
		private Dictionary<string, string> _list = new Dictionary<string, string>();
		private static Dictionary<string, string> list { 
			get {
				return instance._list;
			}
		}

		private BGMHelper _previous = null;
		private BGMHelper _current = null;
		private static BGMHelper previous {
			get {
				return instance._previous;
			}
			set {
				instance._previous = value;
			}
		}
		private static BGMHelper current {
			get {
				return instance._current;
			}
			set {
				instance._current = value;
			}
		}

		private bool _isMute = false;
		/// <summary>
		/// シーン遷移してもミュートの情報を保持する
		/// </summary>
		/// <value><c>true</c> if is mute; otherwise, <c>false</c>.</value>
		private static bool isMute {
			get {
				return instance._isMute;
			}
			set {
				instance._isMute = value;
			}
		}

		/// <summary>
		/// 再生する
		/// </summary>
		public static void Play() {
			// previous is resumed only if its fade-out had not ended, as when Pause() froze a
			// crossfade.
			if (previous != null && !previous.finishedFadeOut) {
				previous.Play();
			}
			if (current != null) {
				current.Play();
			}
		}

		/// <summary>
		/// 再生する
		/// </summary>
		public static void Play(string name, float fadeTime = 0) {
			string path = string.Empty;
			if (list.ContainsKey(name)) {
				path = list[name];

			} else {
				Debugger.Log("BGM is not registered. name is", name);
				path = name;
			}
			// Only one previous track is kept, so a fade-out that is still running is cut off
			// here.
			DestoryPrevious();
			if (fadeTime == 0) {
				// Without a fade, the same name reuses its helper, whose state decides what Play
				// means; a different name destroys the current source at once.
				if (current == null || !current.soundName.Equals(name)) {
					if (current != null) {
						current.Destroy();
					}
					AudioSource audio = GetAudio(path);
					current = new BGMHelper(name, audio);
				}
				current.Play();
			} else {
				if (current != null && current.soundName.Equals(name)) {
					current.Play(fadeTime);
				} else {
					// Crossfade: the old track becomes previous and fades out to the waiting state
					// while a new source fades in from 0, and Update advances both.
					if (current != null) {
						previous = current;
						previous.Stop(fadeTime);
					}
					AudioSource audio = GetAudio(path);
					current = new BGMHelper(name, audio);
					current.Play(fadeTime);
				}
			}
		}

		/// <summary>
		/// 停止する
		/// </summary>
		public static void Stop() {
			DestoryPrevious();
			if (current != null) {
				current.Stop();
			}
		}

		/// <summary>
		/// 停止する
		/// </summary>
		public static void Stop(float fadeTime) {
			DestoryPrevious();
			if (current != null) {
				current.Stop(fadeTime);
			}
		}

		/// <summary>
		/// 一時停止する
		/// </summary>
		public static void Pause() {
			// Unlike the other calls, this keeps previous and pauses it too, so Play() can resume
			// a paused crossfade.
			if (previous != null) {
				previous.Pause();
			}
			if (current != null) {
				current.Pause();
			}
		}

		/// <summary>
		/// 一時停止する
		/// </summary>
		public static void Pause(float fadeTime) {
			DestoryPrevious();
			if (current != null) {
				current.Pause(fadeTime);
			}
		}

		#region オーバーライドされたメソッド群

		protected override void Awake () {
			base.Awake ();
			if (bgmInfos != null) {
				foreach (BGMInfo info in bgmInfos) {
					// Dictionary.Add throws on a duplicate key, so each BGMInfo name must be
					// unique.
					list.Add (info.name, info.filename);
				}
			}
		}
		
		private void Update() {
			if (previous != null) {
				previous.Update();
			}
			if (current != null) {
				current.Update();
			}
		}
		private static void DestoryPrevious() {
			if (previous != null) {
				previous.Destroy();
				previous = null;
			}
		}
		#endregion

		#region その他
		private static AudioSource GetAudio(string path) {
			Debugger.Log("path", path);
			// Every call adds a new looping AudioSource to this GameObject; BGMHelper.Destroy
			// removes it when the track is dropped.
			AudioSource audioSource = instance.gameObject.AddComponent<AudioSource>();
			AudioClip clip = ResourceManager.LoadSound(path);
			audioSource.loop = true;
			audioSource.clip = clip;
			audioSource.mute = isMute;
			return audioSource;
		}
		#endregion
	}
}
