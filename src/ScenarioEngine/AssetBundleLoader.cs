/*
 * Loads asset bundles one at a time and hands a texture, a text or a UIAtlas to a callback. Each
 * Queue overload appends a request carrying one kind of callback and calls StartQueue, which
 * starts the coroutine only when no load is running; isLoading is the shared guard. The coroutine
 * removes the head request, reads the bundle from a file URL and extracts the asset that matches
 * the callback. It then unloads the bundle, calls back and starts the next request if any remain.
 */
using UnityEngine;
using System.Collections.Generic;
using System.IO;
using System;
using System.Collections;

namespace ScenarioEngine
{
	/// <summary>
	/// アセットバンドルのファイルをロードするシングルトンクラス
	/// </summary>
	public class AssetBundleLoader : Singleton<AssetBundleLoader> {
		/// <summary>
		/// キュー情報
		/// </summary>
		private class Info {
			/// <summary>
			/// ファイル名
			/// </summary>
			/// <value>The name of the file.</value>
			public string filename { get; set; }
			/// <summary>
			/// コールバックメソッド
			/// </summary>
			/// <value>The callback.</value>
			public Action<Texture> callback { get; set; }

			/// <summary>
			/// テキストファイル読み取り成功時のコールバック
			/// </summary>
			/// <value>The text callback.</value>
			public Action<string> textCallback { get; set; }

			/// <summary>
			/// アトラス取り出し成功時のコールバック
			/// </summary>
			/// <value>The atlas callback.</value>
			public Action<UIAtlas> atlasCallback { get; set; }

			/// <summary>
			/// テクスチャをバイトに変換して読み込み
			/// </summary>
			public bool bytes = false;
		}
		
		/// <summary>
		/// 実行中かどうか
		/// </summary>
		private bool isLoading = false;

		/// <summary>
		/// アセットバンドル待機データ
		/// </summary>
		private List<Info> queue = new List<Info>();
		
		/// <summary>
		/// キュー待機を実行する
		/// </summary>
		/// <param name="name">ファイル名</param>
		/// <param name="callback">コールバック</param>
		public static void Queue(string name, Action<Texture> callback, bool bytes) {
			Info info = new Info();
			info.filename = name;
			info.callback = callback;
			// When bytes is true the texture is decoded from a TextAsset's raw bytes instead of
			// being loaded as a Texture asset.
			info.bytes = bytes;
			instance.queue.Add(info);
			instance.StartQueue();
		}
			
		/// <summary>
		/// キューを登録する（テキストファイルのロード用）
		/// </summary>
		/// <param name="name">Name.</param>
		/// <param name="callback">Callback.</param>
		public static void Queue(string name, Action<string> callback) {
			Info info = new Info();
			info.filename = name;
			info.textCallback = callback;
			instance.queue.Add(info);
			instance.StartQueue();
		}

		/// <summary>
		/// Queue the specified name and callback.
		/// </summary>
		/// <param name="name">Name.</param>
		/// <param name="callback">Callback.</param>
		public static void Queue(string name, Action<UIAtlas> callback) {
			Info info = new Info();
			info.filename = name;
			info.atlasCallback = callback;
			instance.queue.Add(info);
			instance.StartQueue();
		}
		
		/// <summary>
		/// アセットバンドルのロード作業を開始する。
		/// １つずつ行う。
		/// </summary>
		private void StartQueue() {
			if (queue.Count == 0) {		//データがない
				return;
			}
			if (isLoading) {			//ロード中
				return;
			}
			
			isLoading = true;
			StartCoroutine(_StartQueue());
		}
		
		/// <summary>
		/// アセットバンドルのロード作業を開始する（ついでにコールバック）
		/// </summary>
		private IEnumerator _StartQueue() {
			Info item = queue[0];
			// Removing the head before loading keeps requests first in, first out.
			queue.RemoveAt(0);
			string name = item.filename;
			Action<Texture> callback = item.callback;
			Action<string> textCallback = item.textCallback;
			Action<UIAtlas> atlasCallback = item.atlasCallback;
			bool bytes = item.bytes;
			Texture tex = null;
			string text = string.Empty;
			UIAtlas atlas = null;
			Texture2D texture2d = null;
			
			//アセットバンドルのファイルを読む
			string filepath = ResourceManager.AbsoluteResourceRootPath + "/" + name + ".unity3d";
			// The path goes into a file URL, so spaces are escaped: "My Data/bg" becomes
			// "My%20Data/bg".
			filepath = filepath.Replace(" ", "%20");
			Debugger.Log("load assetbundle is " + filepath);
			WWW ww = new WWW("file://" + filepath);
			while(!ww.isDone)
				yield return null;
			
			//アセットバンドルのファイルを読み終わった
			if (string.IsNullOrEmpty(ww.error)) {		//エラーがなかった
				AssetBundle assetBundle = ww.assetBundle;
				
				//コールバックから呼ばれた
				if (callback != null) {
					// The asset inside the bundle is looked up by the bare file name, so
					// "bg/room01" is looked up as "room01".
					string TexObjectName = Path.GetFileNameWithoutExtension(name);
					if (bytes) {
						TextAsset TA = assetBundle.LoadAsset(TexObjectName, typeof(TextAsset)) as TextAsset;
						if (TA != null) {
							texture2d = new Texture2D(0, 0, TextureFormat.ARGB32, false);
							// LoadImage resizes the placeholder 0 by 0 texture to the decoded
							// image's size.
							texture2d.LoadImage(TA.bytes);
							tex = texture2d;
						}
					}
					else {
						tex = assetBundle.LoadAsset(TexObjectName, typeof(Texture)) as Texture;
					}
				}
				//テキストファイル読み取りコールバックから呼ばれた
				else if (textCallback != null) {
					string TexObjectName = Path.GetFileNameWithoutExtension(name);
					TextAsset TA = assetBundle.LoadAsset(TexObjectName, typeof(TextAsset)) as TextAsset;
					if (TA != null) {
						text = TA.text;
					}
				} 
				//アトラス成功時のコールバックから呼ばれた
				else if (atlasCallback != null) {
					string atlasName = Path.GetFileNameWithoutExtension(name);
					// The atlas is a prefab stored as "<name>.prefab", and its UIAtlas component
					// is handed back.
					GameObject go = assetBundle.LoadAsset(atlasName + ".prefab", typeof(GameObject)) as GameObject;
					if (go != null) {
						atlas = go.GetComponent<UIAtlas>();
					}
				}
				//破棄する
				assetBundle.Unload(false);
				assetBundle = null;
			} else {
				Debug.Log("load assetbundle error: " + ww.error);
			}
			ww.Dispose ();
			ww = null;
			
			//成功時のコールバック
			if (callback != null) {
				callback(tex);
			} 
			//テキストファイル読み取り成功時のコールバック
			else if (textCallback != null) {
				textCallback(text);
			} 
			//アトラス成功時のコールバック
			else if (atlasCallback != null) {
				atlasCallback(atlas);
			}
			// The callbacks above run while isLoading is still true, so a Queue call made inside
			// one only appends, and the check below picks that request up.
			isLoading = false;

			//キューがまだあったら
			if (queue.Count > 0) {
				StartQueue();
			}
		}
	}
}
