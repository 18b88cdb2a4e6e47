/*
 * Scenario plugin that starts and ends a screen warping effect. When the source command contains
 * "/u", Do ends the effect, with an optional fade. Otherwise it removes any running effect and
 * starts a new one. It tells the file write listener true on end and false on start. Skip only
 * records the options, and OnSkipFinish replays them: the first call registers the plugin as a
 * skip callback again and returns, and a later call runs Do only when no "t" option was given.
 * Started effects stay in a list until the next finish clears it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using ScenarioEngine;
using System.Linq; 
namespace ScenarioEngine.Plugin
{
	/// <summary>
	/// 画面効果Warping全般の処理
	/// </summary>
	public class WarpingEffect : Plugin
	{
		/// <summary>
		/// Options of the last skipped command. Null until Skip has been called.
		/// </summary>
		private Dictionary<string, string> option;
		/// <summary>
		/// 画面効果リスト
		/// </summary>
		private List<EffectBase> effects = new List<EffectBase>();
		/// <summary>
		/// 初めてスキップ対象になったかどうか
		/// </summary>
        bool isFirstSkip = true;

        public WarpingEffect(Actor actor)
            : base(actor)
        {
        }

        /// <summary>
		/// スキップコールバック
		/// </summary>
		/// <param name="option">コマンドのオプション</param>
		public override void Skip(Dictionary<string, string> option, Actor.SystemOption systemOption)
		{
			this.option = option;
		}
		
		/// <summary>
		/// スキップ終了時
		/// </summary>
		public override void OnSkipFinish()
		{
			if (option == null)
				return;
				
			// 初回だったら最終スキップ直前まで待つ
			if (isFirstSkip)
			{
				isFirstSkip = false;
				actor.AddSkipCallback(this);
				return;
			}
			
			// 時間指定が無い場合のみ
			if (false == option.ContainsKey("t"))
			{
				// 画面効果実行
				Do(option, actor.GetSystemOptionClone());
			}
		}

        /// <summary>
		/// ワーピング画像生成処理
		/// </summary>
		/// <param name="option">コマンドオプション群</param>
		public override void Do(Dictionary<string, string> option, Actor.SystemOption systemOption)
		{
			// /uパラメータ格納状況による処理分岐
			if (option["sourceCommand"].Contains("/u"))
			{
				// With "/u", a "def" of 1, or no "def" at all, fades the effect out using the "s"
				// value. A "def" of 0 removes the effect at once. A value that is not a number
				// makes Convert.ToInt32 throw FormatException.
				bool isFade = true;
				if (option.ContainsKey("def"))
				{
					isFade = (Convert.ToInt32(option["def"]) == 1);
				}
				
				int fade = 0;
				if (option.ContainsKey("s"))
				{
					fade = Convert.ToInt32(option["s"]);
				}
				
				// 画面効果演出終了指示
				FinishEffect(isFade, fade);
				if (ScenarioEngine.fileWriteControlListener != null)
				{
					ScenarioEngine.fileWriteControlListener.OnFileWriteChange(true); 
				}
			}
			else
			{
				// Any running effect is removed without a fade before a new one starts, so only
				// the new effect is left in the list.
				FinishEffect(false, 0);
				if (ScenarioEngine.fileWriteControlListener != null)
				{
					ScenarioEngine.fileWriteControlListener.OnFileWriteChange(false); 
				}
				// 画面効果演出開始
				StartWarping(option, systemOption);
			}
		}

        /// <summary>
		/// warpingエフェクト開始
		/// </summary>
		/// <param name="option">option command</param>
		private void StartWarping(Dictionary<string, string> option, Actor.SystemOption systemOption)
		{
			// A missing "op" gives a strength of 0, and a missing "s" gives a fade of 0.
			int strength = 0;
			if (option.ContainsKey("op"))
			{
				strength = Convert.ToInt32(option["op"]);
			}
			
			int fade = 0;
			if (option.ContainsKey("s"))
			{
				fade = Convert.ToInt32(option["s"]);
			}
			
			//ウェイト
			float wait = -1;
			// "t" is in milliseconds: 1500 becomes 1.5 seconds. Zero, a negative value or no "t"
			// at all leaves the wait at -1.
			if (option.ContainsKey("t"))
			{
				wait = Convert.ToInt32(option["t"]);
				if (wait > 0)
				{
					wait = wait / 1000.0f;
				}
				else
				{
					wait = -1;
				}
			}
			
			// 背景＋立ち絵を含むかどうか
			bool isBgAndChar = false;
			// The character layer is included only when its texture is visible and "c" is 1. That
			// choice also puts the warping layer at z -25 instead of -15.
			if (option.ContainsKey("c"))
			{
				Layer charaLayer = LayerManager.GetLayer<Layer>("Chara");
				UITexture charaTexture = charaLayer.transform.FindChild("Texture").GetComponent<UITexture>();
				if (charaTexture.alpha > 0)
				{
					isBgAndChar = (Convert.ToInt32(option["c"]) == 1);
				}
			}
			
			// Warpingエフェクトを生成
			Layer playLayer = Layer.CreateLayer<Layer>();
			Effect_mode2 effect  = playLayer.gameObject.AddComponent<Effect_mode2>();
			UITexture innerTexture = playLayer.gameObject.AddComponent<UITexture>();
			
			// 各種フレームワーク取得
			Camera camera = GameObject.FindObjectOfType<GameMain>().RenderCamera;
			GameObject root = GameObject.FindObjectOfType<GameMain>().Root;

			// nguiのalignがcenterだとおかしな位置に表示されるので、Ngui上のPivot位置をCenterに修正
			innerTexture.pivot = UIWidget.Pivot.Center;
			
			// テクスチャのサイズを変更
			innerTexture.width = Setting.width;
			innerTexture.height = Setting.height;

			// Centres the texture within the effect area. For example, an effect width of 1200
			// gives x = 600, and y is minus half the effect height.
			Vector3 pos = innerTexture.gameObject.transform.localPosition;
			pos.x = Setting.effectwidth * 0.5f;
			pos.y = - Setting.effectheight * 0.5f;
			innerTexture.gameObject.transform.localPosition = pos;
			
			Layer warpingLayer = LayerManager.GetLayer<Layer>("Warping");
			warpingLayer.AddChild(playLayer);
			// Shifts the layer by half the size difference between the effect area and the screen.
			// For example, an effect width of 1200 and a width of 960 give x = (1200 - 960) * -0.5
			// = -120.
			Vector3 layerPosition = new Vector3(
				(Setting.effectwidth - Setting.width) * - 0.5F,
				(Setting.effectheight - Setting.height) * 0.5F,
				isBgAndChar ? -25f : -15f);
			
			warpingLayer.transform.localPosition = layerPosition;
			
			innerTexture.depth = warpingLayer.depth;

			// 初期状態でvertsが存在するとうまく表示できないので、
			// それを防ぐために一度OFFにして、後から確実に処理してenableに切り替える
			effect.enabled = false;

			// 少し遅らせて演出開始(重くてenable切り替えが効かないことがあるので)
			Utility.Delay(0.5f, () => {
				// テクスチャに衝突したNGUIparts書き出し
				Utility.CreateWarpingTexture(innerTexture, camera, root, isBgAndChar);
		 		// Runs half a second later, so the effect is already in the list, still disabled,
		 		// before it is initialized and started.
		 		effect.Initialize(actor, Setting.fps, LayerManager.GetLayer<Layer>("Warping"), strength, wait, fade);
				effect.enabled = true;
				
				effect.StartFadeIn();
			});
			
	        
	        // リストに生成した画面効果を入れる
	        effects.Add(effect);
		}
		
		/// <summary>
		/// 画面効果演出終了処理
		/// </summary>
		/// <param name="isFade">フェード有無</param>
		/// <param name="fade">フェード時間</param> 
		private void FinishEffect(bool isFade, int fade)
		{
			// リストアウトOfレンジ防止処理
			for(int i = effects.Count-1; i >= 0; --i)
			{
				// Walks backwards so that RemoveAt does not shift entries not yet visited.
				// Destroyed entries compare equal to null and are dropped.
				if(effects[i] == null)
				{
					effects.RemoveAt(i);
					continue;
				}
				
				Effect_mode2 effect = effects[i].GetComponent<Effect_mode2>();

				//フェードアウトするかどうか
				if (isFade)
				{
					//エフェクトをフェードアウトして消す
					effect.FadeOutAndFinish(fade);
				}
				else
				{
					effect.Remove();
				}
			}
			
			// Effects that are still fading are dropped from the list at once, so a later finish
			// will not act on them again.
			effects.Clear();
		}
	}
}
