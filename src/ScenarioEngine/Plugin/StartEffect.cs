/*
 * Starts and stops full-screen effects: def "0" shakes the screen, def "1" flashes it, other def
 * values do nothing, and a command without def finishes kept effects. Each effect is a new layer
 * under "Effect" that carries an Effect_mode0 or Effect_mode1 component. Only effects started with
 * a loop count of 0 are kept in effects, so that a later command without def can call Finish on
 * them. Skip runs the same Do. When skipping to a save page, effects with a positive loop count
 * are not created.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Obnedor.UniLib;

namespace ScenarioEngine.Plugin {
	/// <summary>
	/// Start Effect
	/// </summary>
	//<cs command="StartEffect" def="0" op="ループ回数,ループ周期" page=""/> 画面ゆらし
	public class StartEffect : Plugin {
		public StartEffect(Actor actor) : base(actor) {
		}
		/// <summary>
		/// Holds the effects started with a loop count of 0, which are finished and cleared by
		/// FinishEffect.
		/// </summary>
		List<EffectBase> effects = new List<EffectBase>();

		#region Skip
		public override void Skip(Dictionary<string, string> option, Actor.SystemOption systemOption) {
			Do(option, systemOption);
		}
		#endregion
		
		public override void Do(Dictionary<string, string> option, Actor.SystemOption systemOption) {
			if (option.ContainsKey("def")) {
				string def = option["def"];
				
				if(def=="0")
				{
				StartShake (option, systemOption);
				}
				else if(def=="1")
				{
				StartFlash (option, systemOption);
				}
				
			}else{
				FinishEffect();
			}
			
		}
		#region Private Method
		private void StartShake(Dictionary<string, string> option, Actor.SystemOption systemOption) {
			// "op" must be "loopCount,period", both integers.
			String[] ops = option["op"].Split(',');
			int sLp = System.Convert.ToInt32(ops[0]);
			int sPt = System.Convert.ToInt32(ops[1]);
			
			
			// When skipping to a save page, only the loop-count-0 shake is created, so it can
			// still be finished later.
			if (systemOption.isSkipToSavePage && sLp > 0) return;
			
			//<cs command="StartEffect" def="0" op="ループ回数,ループ周期" page=""/> 画面ゆらし
			
			
			if (sLp == 0 && ScenarioEngine.fileWriteControlListener != null) ScenarioEngine.fileWriteControlListener.OnFileWriteChange(false);
			
			//---Settings Layer
			Layer EffectLayer = Layer.CreateLayer<Layer>();
			EffectLayer.name = "Effect_mode0";
			
			
			
			Effect_mode0 effect = EffectLayer.gameObject.AddComponent<Effect_mode0>();
			//---
			LayerManager.GetLayer<Layer>("Effect").AddChild(EffectLayer);
			// A black backdrop is placed behind the shaken layers and is destroyed together with
			// the effect.
			UITexture blackBackGround = CreateBackground();
			blackBackGround.gameObject.name = "Effect_mode0_black";
			LayerManager.GetLayer<Layer>("Effect").AddChild(blackBackGround.gameObject);
			effect.Initialize(actor, Setting.fps, sLp, sPt,Setting.shakeLayerName);
			effect.RegistDestroyObjects(new GameObject[] { blackBackGround.gameObject });
			
			if (sLp == 0) effects.Add(effect);
		}
		
		/// <summary>
		/// The backdrop uses the largest width and the largest height among the "Texture" children
		/// of the shake layers. Sizes of 960x640 and 800x1280 give 960x1280. It is a 2x2 black
		/// texture stretched to that size and placed one depth below BackGround, at BackGround's
		/// position.
		/// </summary>
		private UITexture CreateBackground() {
			//---With the largest area 
			int width = 0;
			int height = 0;
			foreach (string item in Setting.shakeLayerName) {
				Layer layer = LayerManager.GetLayer<Layer>(item);
				UITexture texture = layer.transform.FindChild("Texture").GetComponent<UITexture>();
				if (texture.width > width) width = texture.width;
				if (texture.height > height) height = texture.height;
			}
			
			Texture2D blackTexture = new Texture2D(2, 2, TextureFormat.RGBA32, false);

			blackTexture.SetPixel(0, 0, Color.black);
			blackTexture.SetPixel(1, 0, Color.black);
			blackTexture.SetPixel(0, 1, Color.black);
			blackTexture.SetPixel(1, 1, Color.black);
			blackTexture.Apply();
			
			GameObject backGround = new GameObject("Background");
			UITexture uiTexture = backGround.AddComponent<UITexture>();
			uiTexture.mainTexture = blackTexture;
			uiTexture.pivot = UIWidget.Pivot.TopLeft;
			
			Layer bgLayer = LayerManager.GetLayer<Layer>("BackGround");
			backGround.transform.localPosition = bgLayer.transform.localPosition;
			uiTexture.width = width;
			uiTexture.height = height;
			uiTexture.depth = bgLayer.depth - 1; //To be put in the same depth as the layers of the background
			
			return uiTexture;
		}

		/// <summary>
		/// "op" is the loop count. "c" picks a colour from 0 to 4, "w"="1" withdraws the flash
		/// afterwards, "m"="1" raises it above the Name layer, and "a" is an alpha from 0 to 100.
		/// </summary>
		private void StartFlash(Dictionary<string, string> option, Actor.SystemOption systemOption) {
			int sLp = System.Convert.ToInt32(option["op"]);
			
			int colorNumber = 0;
			if (option.ContainsKey("c"))
			{
				//<cs command="StartEffect" def="1" <c に"0"から"4"までの白、黒、赤、青、黄色>
				colorNumber = System.Convert.ToInt32(option["c"]);
			}
			//Calc color
			Color color = ColorFromNumber(colorNumber);
			
			bool flashWithdraw = false;
			if(option.ContainsKey("w")){
				//<cs command="StartEffect" def="1" <w に"1"で、エフェクトの時間後にフラッシュが消える>
				flashWithdraw = (option["w"].Equals("1")?true:false);
			}
			
			int flashdepth = 0; //Where flash In front of (Behind the name name 0, in front of 1,1 in rear screen)
			if(option.ContainsKey("m")){
				//<cs command="StartEffect" def="1" <m に"0"なら後ろ、"1"なら前>
				flashdepth = System.Convert.ToInt32(option["m"]);
			}
			
			int flashAlpha = 50; //Alpha concentration
			if(option.ContainsKey("a")){
				//<cs command="StartEffect" def="1" <a に0-100を指定>
				flashAlpha = System.Convert.ToInt32(option["a"]);
			}
			
			// Alpha is scaled to 0–1, so 50 becomes 0.5. It is stored before the skip check, so
			// the value persists even when no flash is created.
			AlphaNum = (float)flashAlpha / 100f;
			
			if (systemOption.isSkipToSavePage && sLp > 0) return;
			
			//---Effects Layer Creation settings
			Layer ParentLayer = LayerManager.GetLayer<Layer>("Effect");
			
			//---Settings Layer
			Layer EffectLayer = Layer.CreateLayer<Layer>();
			EffectLayer.depth = ParentLayer.depth;
			EffectLayer.name = "Effect_mode1";
			
			Effect_mode1 effect = EffectLayer.gameObject.AddComponent<Effect_mode1>();
			
			UISprite sprite = EffectLayer.gameObject.AddComponent<UISprite>();
			Utility.AddWhiteAtlas(sprite);
			
			sprite.pivot = UIWidget.Pivot.TopLeft;
			// The flash sprite has a fixed size of 960x1280.
			sprite.width = 960;
			sprite.height = 1280;
			sprite.depth = ParentLayer.depth;
			
			ParentLayer.AddChild(EffectLayer);
			
			//If you rewrite the front in the name, it will make it appear in front of the Name Only
			if (flashdepth == 1) 
			{
				Layer NameLayer = LayerManager.GetLayer<Layer>("Name");
				// Depth 10 above the Name layer puts the flash over the name text.
				sprite.depth = NameLayer.depth + 10;
			}
			
			effect.Initialize(sprite, actor, Setting.fps, LayerManager.GetLayer<Layer>("Effect"), sLp, color,flashWithdraw,isFlashdepth,FlashdepthNum,AlphaNum);

			if (sLp == 0) effects.Add(effect);
		}
		
		private void FinishEffect() {
			// File writing is switched back on even when no effects are kept.
			if (ScenarioEngine.fileWriteControlListener != null) ScenarioEngine.fileWriteControlListener.OnFileWriteChange(true);
			
			foreach (EffectBase item in effects) {
				item.Finish();
			}
			effects.Clear();
		}
		
		bool isFlashdepth=false;
		float FlashdepthNum = -70;
		float AlphaNum = 0.5f;

		private Color ColorFromNumber(int number)
		{
			ScriptsParameter.Col col = ScriptsParameter.Col.non;
			// Numbers 0–4 map to white, black, red, blue and yellow. Any other number leaves
			// Col.non for GetColor.
			switch (number)
			{
				case 0:
					col = ScriptsParameter.Col.white;
					break;
				case 1:
					col = ScriptsParameter.Col.black;
					break;
				case 2:
					col = ScriptsParameter.Col.red;
					break;
				case 3:
					col = ScriptsParameter.Col.blue;
					break;
				case 4:
					col = ScriptsParameter.Col.yellow;
					break;
			}
			ScriptsParameter sp = new ScriptsParameter();
			return sp.GetColor(col);
		}
		
		#endregion
	}		
}
