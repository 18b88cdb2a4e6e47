/*
 * Shows, moves, recolors, fades and hides images on named layers in response to scenario commands.
 * Do sends commands whose "sourceCommand" contains "/" to Erase and all others to Set. Set either
 * tints a white texture for a color name or "#rrggbb" value, takes a texture from the resource
 * pool, or queues a load whose CallBack resumes script analysis. ToDrawAction assigns and scales
 * the texture, and SetPosition applies "p" and then fades the image in. While skipping, Skip only
 * records the latest command per layer, and OnSkipFinish replays those entries in two passes.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Text.RegularExpressions;
using Obnedor.UniLib;
using System.Globalization;

namespace ScenarioEngine.Plugin
{
	public class SetImage : Plugin
	{
		/// <summary>
		/// Markers that Skip writes into the option so that OnSkipFinish can tell erase entries
		/// from set entries.
		/// </summary>
		private const string SKIP_SET = "_SetImage_Set";
		private const string SKIP_ERASE = "_SetImage_Erase";
		/// <summary>
		/// Screen height in pixels at or below which the small image variants are used.
		/// </summary>
		private const int BORDER_HEIGHT = 960;
		/// <summary>
		/// Fade times in seconds for "op" values 2 and 1.
		/// </summary>
		private const float alphaTime_Slow = 0.4f;
		private const float alphaTime_Short = 0.1f;
		
		/// <summary>
		/// Maps each layer name to the UITexture on that layer's first child; a missing layer is
		/// cached as null.
		/// </summary>
		private Dictionary<string, UITexture> target;
		/// <summary>
		/// Per layer, the last skipped command that named an image file.
		/// </summary>
		private Dictionary<string, Dictionary<string, string>> skipItems = new Dictionary<string, Dictionary<string, string>>();
		/// <summary>
		/// Per layer, the last skipped erase or display-only command; it is set to null when a
		/// later image command for that layer replaces it.
		/// </summary>
		private Dictionary<string, Dictionary<string, string>> skipExItems = new Dictionary<string, Dictionary<string, string>>();
		private string Layer;
		private int posX;
		private int posY;
		/// <summary>
		/// Fade option from "op": 0 shows the image at once, 1 and 2 pick the short and slow times,
		/// and larger values are milliseconds.
		/// </summary>
		private int opt = 0;
		private bool bPlaneTexture = false;
		private Texture texture = null;
		/// <summary>
		/// True when no file is named, so only visibility and position change.
		/// </summary>
		private bool bOnlyOn = false;
		private bool isSkip = false;
		// 平面色テクスチャ用色格納引数
		private Color color;
		private Dictionary<string, string> OPTION = null;
		private UITexture trgt;
		private bool isFirstSkip = true;
		/// <summary>
		/// Images set hidden during one OnSkipFinish call and shown together on the next.
		/// </summary>
		private	List<SetImage> skipList = new List<SetImage>();
		
		
		public SetImage(Actor actor) : base(actor)
		{

		}
		
		public override void Skip(Dictionary<string, string> option, Actor.SystemOption systemOption)
		{
			// 固定値に登録があったら抜ける
			if (RegistFixedParam(option)) {
				return;
			}
			// 事前に登録された固定値を反映する
			ApplyFixedParam(option);
			// ペアかどうかを登録する、ペアだったら抜ける
			if (RegistPairParam(option)) {
				return;
			}
			// 事前に登録されたペアパラメータを反映する
			ApplyPairParam(option);
			
			string layername = string.Empty;
			bool active = false;
			// Eraseのときは、Charaにする
			if (option["sourceCommand"].Contains("/")) {
				layername = "Chara";
				option[SKIP_ERASE] = "on";
				active = false;
			} else { // Setは画像で判断
				layername = "BackGround";
				if (option.ContainsKey("p")) {
					layername = "Chara";
				}
				option[SKIP_SET] = "on";
				active = true;
			}
			if (option.ContainsKey("l")) {
				layername = option["l"];
			}
			
			// Erases, and commands whose "def" is missing, empty or one character long, load no
			// image, so only the layer's visibility is recorded.
			if (!active || !option.ContainsKey("def") || string.IsNullOrEmpty(option["def"]) || option["def"].Length == 1) {
				skipExItems[layername] = option;
				if (active) {
					SkipHelper.ActivateTexture(layername);
				} else {
					SkipHelper.DeactivateTexture(layername);
				}
				
				return;
			}
			
			if (skipItems.ContainsKey(layername)) {
				Dictionary<string, string> oldOption = skipItems[layername];
				// An "n" keeps the earlier skipped value for that axis: old "100,200" and new
				// "n,300" give "100,300".
				if (oldOption.ContainsKey("p") && option.ContainsKey("p")) {
					string[] oldPositions = oldOption["p"].Split(',');
					string[] newPositions = option["p"].Split(',');
					if (oldPositions != null && 2 <= oldPositions.Length && newPositions != null && 2 <= newPositions.Length) {
						if (newPositions[0].Equals("n")) {
							newPositions[0] = oldPositions[0];
						}
						if (newPositions[1].Equals("n")) {
							newPositions[1] = oldPositions[1];
						}
					}
					string newPos = null;
					foreach (string pos in newPositions) {
						newPos += pos + ",";
					}
					newPos = newPos.Substring(0, newPos.Length - 1);
					option["p"] = newPos;
				}
			}
			skipItems[layername] = option;
			skipExItems[layername] = null;
			
			// SkipHelper remembers the newest file per layer so that OnSkipFinish can drop entries
			// replaced later.
			SkipHelper.SetNewestTexture(layername, option["def"]);
		}
		
		public override void OnSkipFinish()
		{
			if (skipItems.Count == 0 && skipExItems.Count == 0) {
				// 画面処理なしなので何もしない
				return;
			}
			// 描画で使用するオプションの更新
			Actor.SystemOption systemOption = actor.GetSystemOptionClone();
			// 初回のonSkipFinish終了時はロード画面処理なし
			systemOption.isSkipToSavePage = true;
			
			foreach (var pair in skipItems) {
				// Only entries whose file is still the newest for their layer are drawn.
				if (!SkipHelper.NewestTexture(pair.Key).Equals(pair.Value["def"])) {
					continue;
				}
				SetImage setImage = new SetImage(actor);
				setImage.Set(pair.Value, systemOption);
				setImage.trgt.alpha = 0.0f;
				skipList.Add(setImage);
				Debugger.Log("image set", pair.Value);
			}
			
			// The first call clears skipItems and re-registers this instance as a skip callback; a
			// later call reveals skipList and applies skipExItems.
			if (isFirstSkip) {
				isFirstSkip = false;
				skipItems.Clear();
				actor.AddSkipCallback(this);
				return;
			}
			
			if (skipList != null && 0 < skipList.Count) {
				foreach (var setImage in skipList) {
					setImage.trgt.alpha = 1.0f;
				}
				skipList.Clear();
			}
			
			foreach (var pair in skipExItems) {
				if (pair.Value == null) {
					continue;
				}
				if (pair.Value.ContainsKey(SKIP_ERASE)) {
					// An erase is applied only if the layer was not activated again after it.
					if (!SkipHelper.IsActiveTexture(pair.Key)) {
						Erase(pair.Value, systemOption);
						Debugger.Log("erase", pair.Value);
					}
					continue;
				}
				Set(pair.Value, systemOption);
				// 表示だけの指定はスキップ後に見えるようにする
				if (trgt != null) {
					trgt.alpha = 1.0f;
				}
				Debugger.Log("set", pair.Value);
			}
		}
		
		public override void Do(Dictionary<string, string> option, Actor.SystemOption systemOption)
		{
			// 固定値に登録があったら抜ける
			if (RegistFixedParam(option)) {
				return;
			}
			// 事前に登録された固定値を反映する
			ApplyFixedParam(option);
			// ペアかどうかを登録する、ペアだったら抜ける
			if (RegistPairParam(option)) {
				return;
			}
			// 事前に登録されたペアパラメータを反映する
			ApplyPairParam(option);
			
			if (option["sourceCommand"].Contains("/")) { // Erase
				Erase(option, systemOption);
			} else { // Set
				Set(option, systemOption);
			}
		}
		
		public void CallBack(Texture texture)
		{
			this.texture = texture;
			// Set stopped analysis before queuing the load, so it is restarted here even when no
			// texture arrived.
			actor.StartAnalyze();
			// テクスチャが有効なものかどうか調べる
			if (texture == null) {
				return;
			}
			
			// テクスチャをプールに登録する
			// ロードしたテクスチャを描画するときと、プールから読み込んでくるときで処理が変わるのでここで登録を行う
			ResourcePoolManager.RegistTexture(texture);
			
			// 表示で処理を回さず、なるべく１箇所で処理するように
			ToDrawAction();
			
			SetPosition();
		}
		
		/// <summary>
		/// 受け取ったテクスチャがメモリプールから取り出されたものの場合はこちらが呼び出される
		/// こちらではメモリプールへの登録は不要
		/// </summary>
		/// <param name='texture'>
		/// Texture.
		/// </param>
		public void CallBackFromPool(Texture texture)
		{
			// Set does not stop analysis on the pool path, so it is not restarted here.
			this.texture = texture;
			
			// テクスチャが有効なものかどうか調べる
			if (texture == null) {
				return;
			}

			ToDrawAction();
			
			SetPosition();
		}
		
		public void SetPosition()
		{
			// 画像の移動処理
			if (OPTION.ContainsKey("p")) {
				// Each axis takes "c" to center using the texture's size, "n" to keep the current
				// value, or an integer. With width 640 and a 200-wide texture, "c" gives 220.
				// Because both parts are read, "p" needs two comma-separated values.
				string p = OPTION["p"];
				string[] pos = p.Split(',');
				var orgpos = trgt.transform.parent.transform.localPosition;
				if (pos[0].CompareTo("c") == 0) {
					posX = Setting.width / 2 - trgt.width / 2;
				} else if (pos[0].CompareTo("n") == 0) {
					posX = (int)orgpos.x;
				} else {
					posX = Convert.ToInt32(pos[0]);
				}
				
				if (pos[1].CompareTo("c") == 0) {
					posY = Setting.height / 2 - trgt.height / 2;
				} else if (pos[1].CompareTo("n") == 0) {
					posY = (int)(orgpos.y * -1);
				} else {
					posY = Convert.ToInt32(pos[1]);
				}
				
				// y counts downward in the option and is negated for the parent, whose z is kept.
				trgt.transform.parent.transform.localPosition = new Vector3(posX, posY * -1, orgpos.z);
			}
			
			SetAlphaAndAnimation();
		}
		
		public void ToDrawAction()
		{
			if (!bOnlyOn) {
				trgt.mainTexture = texture;
				// posX and posY stay -1 until SetPosition computes them, so the parent moves here
				// only when they were computed earlier.
				if (posX != -1 && posY != -1) {
					trgt.transform.parent.transform.localPosition = new Vector3(posX, posY * -1, trgt.transform.parent.transform.localPosition.z);
				}
				if (bPlaneTexture) {
					trgt.color = color;
					// A tinted plane is stretched to the effect size instead of being scaled like
					// an image.
					trgt.width = Setting.effectwidth;
					trgt.height = Setting.effectheight;
				} else {
					trgt.color = Color.white;
					
					string filename = string.Empty;
					if (OPTION.ContainsKey("def")) {
						filename = OPTION["def"];
					}
					if (IsSmallImage(filename, OPTION)) {
						ActorUtility.ScaleTextureSmall(trgt);
					} else {
						ActorUtility.ScaleTexture(trgt);
					}
				}
			} else {
				if (OPTION.ContainsKey("p")) {
					trgt.transform.parent.transform.localPosition = new Vector3(posX, posY * -1, trgt.transform.parent.transform.localPosition.z);
				}
			}
		}

		private void SetAlphaAndAnimation()
		{
			// アクティブである場合はスキップしてはいけないのでチェック
			if (isSkip) {
				trgt.alpha = 0;
			} else {
				float alphaTime = alphaTime_Short;
				switch (opt) {
				case 1:
					alphaTime = alphaTime_Short;
					break;
				case 2:
					alphaTime = alphaTime_Slow;
					break;
				default:
					// Values above 2 are milliseconds: "op" 500 fades over 0.5 seconds.
					if (opt > 0) {
						alphaTime = ((float)opt) / 1000.0f;
					}
					break;
				}
				if (opt > 0) {
					trgt.alpha = 0;
					// loadWaitまで処理しない
					actor.StopAnalyze();
					Action act = () =>
					{
						TweenAlpha ta = TweenAlpha.Begin(trgt.transform.parent.gameObject, alphaTime, 1f);
						ta.from = 0;
						ta.ignoreTimeScale = false;
						// アルファ移動時間分待ってから処理を終了する
						Utility.Delay(alphaTime, () => {
							// textボックスが表示されてシステムメニューがタッチできるようになった後に処理を走らせる
							actor.StartAnalyze();
						});
					};
					// 大量の画像を読み込んだ時のほうでロードフレームが増えるのを防ぐ
					Utility.Delay( () => {
						// If the last frame took more than 1.5 times the target frame time (0.05
						// seconds at 30 fps), the start of the fade is deferred once more.
						if (Time.deltaTime > (1f / Application.targetFrameRate) * 1.5f) {
							// 30frame落ちは開始処理を遅らせる
							Utility.Delay(act);
						} else {
							act();
						}
					});
				} else {
					trgt.alpha = 1;
				}
			}
		}
		
		protected void Set(Dictionary<string, string> option, Actor.SystemOption systemOption)
		{
			OPTION = option;
			// Per-image state is reset on every call, since one instance can Set several layers
			// during OnSkipFinish.
			isSkip = systemOption.isSkipToSavePage;
			
			string filename = string.Empty;
			if (OPTION.ContainsKey("def")) {
				filename = OPTION["def"];
			}
			
			if (target == null) {
				target = new Dictionary<string, UITexture>();
			}
			Layer = "BackGround";
			posX = -1;
			posY = -1;
			opt = 0;
			bPlaneTexture = false;
			texture = null;
			bOnlyOn = false;
			
			// 指定がない場合は、表示と位置の変更だけ行う
			if (filename.Length == 0) {
				bOnlyOn = true;
			}
			
			if (OPTION.ContainsKey("p")) {
				Layer = "Chara";
			}

			if (OPTION.ContainsKey("l")) {
				Layer = OPTION["l"];
			}
			
			if (OPTION.ContainsKey("op")) {
				opt = Convert.ToInt32(OPTION["op"]);
			}
			
			if (!target.ContainsKey(Layer)) {
				GameObject layer = LayerManager.GetLayer<Layer>(Layer).gameObject;
				if (layer == null) {
					target[Layer] = null;
				} else {
					target[Layer] = layer.transform.GetChild(0).GetComponent<UITexture>();
				}
			}

			trgt = target[Layer];
			
			// No UITexture for the layer means nothing is drawn.
			if (trgt == null) {
				return;
			}
			
			// 表示と位置の変更だけで画像の変更が必要ない場合はその処理をスキップする
			if (!bOnlyOn) {
				// 同じテクスチャを指定された場合は処理をスキップする
				if (StateController.EqualTextureName(Layer, filename)) {
					SetPosition ();
					// 位置の設定を行った結果同じ位置にいる場合処理をスキップ出来る
					Vector3 myPosition = LayerManager.GetLayer<Layer>(Layer).gameObject.transform.localPosition;
					if (posX == (int)myPosition.x && posY == (int)myPosition.y * -1) {
						return;
					}
				}
				// 指定された画像をTextureStockにセットしておく
				StateController.SetTextureName(Layer, filename);
				// 指定がcolor
				if (Setting.color.ContainsKey(filename)) {
					color = Setting.color[filename];
					texture = Utility.LoadWhiteTexture();
					bPlaneTexture = true;
				}
				// 特殊な色「#123456」みたいなのが来た場合
				else if (Regex.IsMatch(filename, "^#[0-9a-fA-F]{6}")) {
					float r = int.Parse(filename.Substring(1, 2), NumberStyles.HexNumber) / 255f;
					float g = int.Parse(filename.Substring(3, 2), NumberStyles.HexNumber) / 255f;
					float b = int.Parse(filename.Substring(5, 2), NumberStyles.HexNumber) / 255f;
					color = new Color(r, g, b);
					texture = Utility.LoadWhiteTexture();
					bPlaneTexture = true;
				} else {
					// 小画像の場合は読み込むファイルを変更する
					var filepath = GetFilePath(filename, option);
					string p_filename = null;
					// 小画像のため読み込みファイル名を設定
					if (IsSmallImage(filename, OPTION)) {
						p_filename = filepath;
					} else {
						p_filename = filename;
					}

					// キーが見つかったらそれを返す
					var tex = ResourcePoolManager.GetTexture(p_filename);
					if (tex != null) {
						Debugger.Log("SetImage:Load Texture from Pool. : " + p_filename);
						CallBackFromPool(tex);
						return;
					}
					
					// ロードしたときにメモリプールがいっぱいで取りこぼすことが無いように一応チェック
					if(!ScenarioEngine.IsResourcePoolPossible()) {
						ResourcePoolManager.Clear(StateController.GetTextureNames());
					}
					
					// Analysis stays stopped until CallBack runs.
					actor.StopAnalyze();
					ResourcePoolManager.SetReservName(p_filename);
					ResourceManager.LoadTextureQueue(p_filename, CallBack);
					// イメージが特殊なため、処理が終わったら以下の処理は行わない
					return;
				}
			}
			
			// 表示で処理を回さず、なるべく１箇所で処理するように
			ToDrawAction();
			
			SetPosition();
		}
		
		// 小さいサイズのイメージがあるかどうか
		public static bool IsSmallImage(string filename, Dictionary<string, string> option)
		{
			// True only on screens at most 960 pixels high, for a file named "namearea.png" or a
			// command with "size". An exception, such as one from a null filename, gives false.
			bool flg = false;
			if (IsUseSmallSize()) {
				try {
					string[] path = filename.Split('/');
					if (path[path.Length - 1] == "namearea.png" || option.ContainsKey("size")) {
						flg = true;
					}
				} catch (System.Exception) {
				}
			}
			return flg;
		}

		public static string GetFilePath(string filename, Dictionary<string, string> option)
		{
			string o_filename = string.Empty;
			if (IsUseSmallSize()) {
				try {
					string[] path = filename.Split('/');
					if (path[path.Length - 1] == "namearea.png" || option.ContainsKey("size")) {
						// Inserts "small/" before the last segment and "_s" before its extension:
						// "ui/namearea.png" becomes "ui/small/namearea_s.png". A last segment
						// without a dot throws on name[1], and the original name is returned.
						for (int i=0; i < path.Length; i++) {
							if (i == path.Length - 1) {
								var name = path[i].Split('.');
								var sName = name[0] + "_s." + name[1];
								o_filename += "small/" + sName;
								continue;
							}
							o_filename += path[i] + "/";
						}
					} else {
						o_filename = filename;
					}
				} catch (System.Exception) {
					o_filename = filename;
				}
			} else {
				o_filename = filename;
			}
			return o_filename;
		}

		protected void Erase(Dictionary<string, string> option, Actor.SystemOption systemOption)
		{
			// 変更opt chara指定
			int opt = Convert.ToInt32(option["def"]);
			
			if (target == null) {
				target = new Dictionary<string, UITexture>();
			}
			string layer = "Chara";
			if (option.ContainsKey("l")) {
				layer = option["l"];
			}

			if (!target.ContainsKey(layer)) {
				GameObject obj = LayerManager.GetLayer<Layer>(layer).gameObject;
				if (obj == null) {
					target[layer] = null;
				} else {
					target[layer] = obj.transform.GetChild(0).GetComponent<UITexture>();
				}
			}

			UITexture trgt = target[layer];
			// イメージがないときはニル
			if (trgt == null) {
				return;
			}

			// Skipping or option 0 hides the texture at once. Otherwise the parent fades to 0
			// while the actor waits for the same time.
			if (systemOption.isSkipToSavePage) {
				trgt.alpha = 0f;
			} else if (opt == 0) {
				trgt.alpha = 0f;
			} else {
				float alphaTime = alphaTime_Short;
				switch (opt) {
				case 1:
					alphaTime = alphaTime_Short;
					break;
				case 2:
					alphaTime = alphaTime_Slow;
					break;
				default:
					if (opt > 0) {
						alphaTime = ((float)opt) / 1000.0f;
					}
					break;
				}
				TweenAlpha tweenAlpha = TweenAlpha.Begin(trgt.transform.parent.gameObject, alphaTime, 0.0f);
				actor.StartWaitLoop(alphaTime);
				tweenAlpha.ignoreTimeScale = false;
			}
		}
		
		// 画面サイズによっては小さい画像を参照するようにする
		public static bool IsUseSmallSize()
		{
		    return Screen.height <= BORDER_HEIGHT;
		}
	}
}
