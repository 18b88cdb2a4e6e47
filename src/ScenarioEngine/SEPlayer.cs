using UnityEngine;
using System.Collections.Generic;

namespace ScenarioEngine
{
	/// <summary>
	/// SEの再生を管理する
	/// </summary>
	public class SEPlayer : Singleton<SEPlayer> {
		/// <summary>
		/// ミュートフラグ
		/// </summary>
		public static bool mute {
			// This reads the AudioSource created in Awake, so it only works once the instance has
			// run Awake.
			get { 
				return audioSource.mute;
			}
			set {
				audioSource.mute = value;
			}
		}

		/// <summary>
		/// SEの設定を入れる
		/// </summary>
		[SerializeField] private SEInfo[] _seInfos;

		/// <summary>
		/// AudioSourceのクラス
		/// </summary>
		private AudioSource _audioSource = null;
		
		/// <summary>
		/// キャッシュサイズ
		/// </summary>
		[SerializeField] private int _cacheSize = 10;
		
		/// <summary>
		/// SEの設定のデータ
		/// </summary>
		[System.Serializable] public class SEInfo {
			/// <summary>
			/// SE名
			/// </summary>
			public string name;
			/// <summary>
			/// ファイル名
			/// </summary>
			public string filename;
			/// <summary>
			/// コンストラクタ
			/// </summary>
			public SEInfo(string name, string filename) {
				this.name = name;
				this.filename = filename;
			}
			/// <summary>
			/// クリップを取得するプロパティ
			/// </summary>
			public AudioClip clip { get; private set; }
			/// <summary>
			/// クリップをセットする
			/// </summary>
			/// <param name="clip">Clip.</param>
			public void SetClip(AudioClip clip) {
				this.clip = clip;
			}
			/// <summary>
			/// クリップを消し去る
			/// </summary>
			public void DestoryClip() {
				clip = null;
			}
		}
		
		/// <summary>
		/// cacheSizeのプロパティ
		/// </summary>
		private static int cacheSize { get { return instance._cacheSize; } }
		
		/// <summary>
		/// seInfosのプロパティ
		/// </summary>
		private static SEInfo[] seInfos { get { return instance._seInfos; } }
		
		/// <summary>
		/// cacheListのプロパティ
		/// </summary>
		private static LinkedList<string> cacheList { get { return instance._cacheList; } }
		private LinkedList<string> _cacheList = new LinkedList<string>();
		
		/// <summary>
		/// listのプロパティ
		/// </summary>
		private static Dictionary<string, SEInfo> list { get { return instance._list; } }
		private Dictionary<string, SEInfo> _list = new Dictionary<string, SEInfo>();
		
		/// <summary>
		/// audioSourceのプロパティ
		/// </summary>
		private static AudioSource audioSource { get { return instance._audioSource; } }
		
		/// <summary>
		/// 再生する
		/// </summary>
		/// <param name="name">名前</param>
		public static void Play(string name) {
			// An unknown name is registered with the name as its filename. Later calls then reuse
			// the same entry.
			if (!list.ContainsKey(name)) {
	            Debugger.Log("SE is not registered. name is", name);
				list[name] = new SEInfo(name, name);
			}
			SEInfo info;
			if (HasCache(name)) {
				info = GetCachedInfo(name);
			} else {
				info = GetNewInfo(name);
			}
			// Null means loading failed. The name was not added to the cache, so the next Play
			// tries to load again.
			if (info == null) {
				return;
			}

			// PlayOneShot lets several clips overlap on the single AudioSource.
			audioSource.PlayOneShot(info.clip);
		}
		
		#region オーバーライドされたメソッド群
		
		/// <summary>
		/// 初期化処理
		/// </summary>
		protected override void Awake () {
			base.Awake ();

			// The AudioSource is added before any Play call, because every static accessor reads
			// it from the instance.
			_audioSource = gameObject.AddComponent<AudioSource>();
			if (seInfos != null) {
				foreach (SEInfo info in seInfos) {
					// Dictionary.Add throws on a duplicate key, so each configured SEInfo name
					// must be unique.
					list.Add (info.name, info);
				}
			}
		}
		#endregion
		
		#region キャッシュ
		
		/// <summary>
		/// キャッシュにあるかどうか
		/// </summary>
		/// <returns><c>true</c>, if cached, otherwise <c>false</c>.</returns>
		private static bool HasCache(string name) {
			// This is a linear search over at most cacheSize names.
			return cacheList.Contains(name);
		}
		
		/// <summary>
		/// SEInfoを作る
		/// </summary>
		/// <returns>The new info.</returns>
		/// <param name="name">Name.</param>
		private static SEInfo GetNewInfo(string name) {
			SEInfo info = list[name];
			AudioClip clip = ResourceManager.LoadSound(info.filename);
			if (clip == null) {
				Debugger.Exception("audio resource is not found. name is [" + name + "] and filename is [" + info.filename + "].");
				return null;
			}
			info.SetClip(clip);
			// The front of the list is the least recently played name. With a cacheSize of 10,
			// loading an eleventh name drops the clip of the oldest one.
			if (cacheList.Count >= cacheSize) {
				string beginName = cacheList.First.Value;
				SEInfo beginInfo = list[beginName];
				// Only the clip is cleared. The SEInfo stays in the list so it can be loaded again
				// later.
				beginInfo.DestoryClip();
				cacheList.RemoveFirst();
			}
			cacheList.AddLast(name);
			return info;
		}
		
		/// <summary>
		/// キャッシュからSEInfoを作る
		/// </summary>
		/// <returns>The cached info.</returns>
		/// <param name="name">Name.</param>
		private static SEInfo GetCachedInfo(string name) {
			SEInfo info = list[name];
			// Moving the name to the end marks it as most recently played, which puts off its
			// eviction.
			cacheList.Remove(name);
			cacheList.AddLast(name);
			return info;
		}
		#endregion
	}
}
