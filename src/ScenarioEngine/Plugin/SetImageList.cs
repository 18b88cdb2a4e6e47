/*
 * Shows, replaces or hides a group of UITexture images on a named layer in response to scenario
 * commands. Do sends commands whose sourceCommand contains "/" to Erase and all others to Set. Set
 * sorts the layer's UITextures by depth and queues up to five texture loads, pausing the actor
 * while they load. The per-slot callbacks resume the actor and draw once every slot is filled.
 * While skipping, Skip only records the latest option per layer and informs SkipHelper, and
 * OnSkipFinish replays those records afterwards. Set, the callbacks, SetPosition and ToDrawAction
 * share OPTION, trgt, texture, posX and posY.
 */
using System;
using System.Collections.Generic;
using Obnedor.UniLib;
using UnityEngine;

namespace ScenarioEngine.Plugin {
	public class SetImageList : Plugin{

		/*
		 * cs
		 * 	set_text_def_=Test.png
		 * cs
		 * 	set_text_def_=NewtonTest0.png_l_=EffectEmit_p_=0,0
		 * sc.end
		 */
		#region SkipHelper
		private Dictionary<string, Dictionary<string, string>> skipItems = new Dictionary<string, Dictionary<string, string>>();
		/// <summary>
		/// Per layer, this holds the last option whose def was empty or one character long (a
		/// show/hide or an erase). skipItems holds the last option that named real images. A null
		/// entry here means a later image set replaced that record.
		/// </summary>
		private Dictionary<string, Dictionary<string, string>> skipExItems = new Dictionary<string, Dictionary<string, string>>();

		/// <summary>
		/// These marker keys are written into the recorded option so that OnSkipFinish can tell an
		/// erase record from a set record.
		/// </summary>
		private const string SKIP_SET = "_SetImageList_Set"; 
		private const string SKIP_ERASE = "_SetImageList_Erase"; 
		/// <summary>
		/// The first OnSkipFinish call only replays image sets, then re-registers this plugin with
		/// the actor and clears this flag.
		/// </summary>
		bool isFirstSkip = true;
		#endregion

		public SetImageList(Actor actor) : base(actor) {}

//---Skip HelperTest	
		public override void Skip(Dictionary<string, string> option, Actor.SystemOption systemOption) {
			// The layer defaults match Set and Erase: an erase goes to Chara, a set goes to
			// BackGround, or to Chara when "p" is present, and "l" overrides either default.
			string layer = string.Empty;
			bool isSet = false;

			if (option["sourceCommand"].Contains("/"))
			{
				layer = "Chara";
				option[SKIP_ERASE] = "on";
				isSet = false;
			}
			else
			{
				layer = "BackGround";
				if (option.ContainsKey("p")) layer = "Chara";
				option[SKIP_SET] = "on";
				isSet = true;
			}

			if (option.ContainsKey("l"))layer = option["l"];

			string nextTextureName = string.Empty;
			if (option.ContainsKey("def")) nextTextureName = option["def"];

			// A def that is empty or a single character counts as visibility only, so only the
			// layer's active state is tracked in SkipHelper.
			if (string.IsNullOrEmpty(nextTextureName) || nextTextureName.Length == 1)
			{
				skipExItems[layer] = option;
				if (isSet)
				{
					SkipHelper.ActivateTexture(layer);
				}
				else
				{
					SkipHelper.DeactivateTexture(layer);
				}
			}
			else
			{
// image set
				skipItems[layer] = option; 
				// Nulling the visibility record stops OnSkipFinish from replaying an older show or
				// hide on top of this newer image set.
				skipExItems[layer] = null;
				SkipHelper.SetNewestTexture(layer, option["def"]);
			}
		}	
		/*
		 * Setで連続表示orErase通常描画のものだけ
		 */
		public override void OnSkipFinish() {
			if (skipItems.Count == 0 && skipExItems.Count == 0) return;

			// The replayed Set and Erase calls receive options with isSkipToSavePage set.
			Actor.SystemOption systemOption = actor.GetSystemOptionClone();
			systemOption.isSkipToSavePage = true;

			foreach (var item in skipItems)
			{
				// The image is restored only while its def is still what SkipHelper holds as the
				// layer's newest texture.
				if (!SkipHelper.NewestTexture(item.Key).Equals(item.Value["def"])) continue;

				// Each replay uses its own instance because texture loads finish asynchronously
				// and the callbacks write to instance fields. Passing false makes that instance
				// pause with StopAnalyze instead of StopSkip.
				SetImageList o = new SetImageList(actor);
				o.Set (item.Value, systemOption, false);
				Debugger.Log("image set", item.Value);
			}

//image erase
			if (isFirstSkip)
			{
				isFirstSkip = false;
				skipItems.Clear();
				actor.AddSkipCallback(this);
				return;
			}

			foreach (var item in skipExItems)
			{
				// A null entry is a layer whose show/hide was replaced by a later image set.
				if (item.Value == null) continue;
				
				if (item.Value.ContainsKey(SKIP_ERASE))
				{
					// An erase is applied only if SkipHelper reports the layer's texture as
					// inactive at the end of skipping.
					if (!SkipHelper.IsActiveTexture(item.Key))
					{
						Erase(item.Value, systemOption);
						Debugger.Log("erase", item.Value);
					}
				}
				else
				{
//image set single
					Set(item.Value, systemOption);
					Debugger.Log("set", item.Value);
				}
			}

		}

		//-----Skip HelperTest end

		/// <summary>
		/// Sets the image list, erase image
		/// </summary>
		public override void Do(Dictionary<string, string> option, Actor.SystemOption systemOption) {
			if (option["sourceCommand"].Contains("/")) {
				Erase(option, systemOption);
			}else{
				Set(option, systemOption);
			}
		}
		/// <summary>
		/// Set resolves the layer and the depth-ordered targets. It then reuses or re-shows the
		/// existing textures, or starts loading new ones and draws later through CallBack.
		/// isOnSkipFinish chooses whether the actor is paused and resumed with the skip calls or
		/// the analyze calls.
		/// </summary>
		protected void Set(Dictionary<string, string> option, Actor.SystemOption systemOption, bool isOnSkipFinish = false) {
			string layerName;
	
			OPTION = option;
			this.isOnSkipFinish = isOnSkipFinish;

			int i;
			string name = OPTION.ContainsKey("def") ? OPTION["def"] : string.Empty;
			
			layerName = "BackGround";
			posX = 0;
			posY = 0;
			// These fields are reset on every call because a single instance can run Set more than
			// once.
			texture = null;
			sp = new ScriptsParameter();
			bOnlyOn = false;
			
			// An empty def means "re-show whatever textures the layer already holds".
			if (name.Length == 0) {
				bOnlyOn = true;
			}
//layer
			if (OPTION.ContainsKey("p")) {
				layerName = "Chara";
			}
			if (OPTION.ContainsKey("l")) {
				layerName = OPTION["l"];
			}
			Layer = layerName;
//layer object
			GameObject gObject = LayerManager.GetLayer<Layer>(layerName).gameObject;
			if (gObject == null) {
				return;
			}
			trgt = gObject.GetComponentsInChildren<UITexture>(true);
			if (trgt == null) {
				return;
			}
			if (trgt.Length == 0) {
				return;
			}
			
//To bring sorts in the depth Of the UITexture
			int[] array_depth = new int[trgt.Length];
			for(i=0;i<trgt.Length;++i)
			{
				array_depth[i]=trgt[i].depth;
			}
			// Array.Sort(keys, items) reorders trgt by ascending depth. For example, depths
			// [5,1,3] become the order 1,3,5, so texture slot 0 always goes to the lowest-depth
			// UITexture.
			Array.Sort(array_depth,trgt);
			
			
			if (!bOnlyOn) {
				filenames = name.Split(',');
				// When this exact name is already on the layer, only the visibility is adjusted.
				// With 2 filenames and 3 UITextures, the first two are activated and the third is
				// hidden.
				if (StateController.EqualTextureName (layerName, name)) {
//Just sure of name, because I'm currently Display 1 texture1 the same, exit in the case to overlay set to
					for (i = 0; i < trgt.Length; i++) {
						if (i < filenames.Length) {
							trgt [i].gameObject.SetActive (true);
						} else {
							trgt [i].gameObject.SetActive (false);
						}
					}
					return;
				} else {
					StateController.SetTextureName(layerName, name);
				}
				
//Because there is material to read, To do the analysis of ScenarioEngine is stopped
				if (isOnSkipFinish)
				{
				actor.StopSkip();
				} else {
				actor.StopAnalyze ();
				}
				
				// Each of the five fixed callbacks is bound to its own slot index. This caps
				// loading at five files: a def with 7 names gives a texture array of length 5.
				Action<Texture>[] del = new Action<Texture>[5];
				del [0] = new Action<Texture> (CallBack0);
				del [1] = new Action<Texture> (CallBack1);
				del [2] = new Action<Texture> (CallBack2);
				del [3] = new Action<Texture> (CallBack3);
				del [4] = new Action<Texture> (CallBack4);
				
//Read
				texture = new Texture[Math.Min(filenames.Length, del.Length)];
				
				for (i = 0; i < texture.Length; i++) {
					// A null slot marks a load that is still pending, and CallBack waits until no
					// null slots remain.
					texture [i] = null;
					ResourceManager.LoadTextureQueue (filenames [i], del [i]);
				}
				
//Because it will be drawn with callBack in read-out
				return;
			}
//In the callBack if material already exists
			texture = Array.ConvertAll(Array.FindAll(trgt, t => t.mainTexture != null), t => t.mainTexture);
			if (texture.Length == 0) {
				return;
			}
			SetPosition ();
//Since the texture already exists, SetImageList CallBack not call pass directly set the texture
			ToDrawAction ();
			return;
		}
		/// <summary>
		/// Erase hides every UITexture under the layer, inactive ones included because of the true
		/// argument. The layer defaults to Chara, and the texture name stored in StateController is
		/// left unchanged.
		/// </summary>
		protected void Erase(Dictionary<string, string> option, Actor.SystemOption systemOption) {
			string layerName;
			int i;
			
//Specifies layer
			layerName = "Chara";
			if (option.ContainsKey("l")) {
				layerName = option["l"];
			}
			
//Gets the UITexture to be drawn on the layer
			GameObject gObject = LayerManager.GetLayer<Layer>(layerName).gameObject;
			if (gObject == null) {
				return;
			}
			UITexture[] trgt = gObject.GetComponentsInChildren<UITexture>(true);
			if (trgt == null) {
				return;
			}
			for (i = 0; i < trgt.Length; i++) {
				trgt[i].gameObject.SetActive (false);
			}
			return;
		}


//////////////Otherwise//////////////////////////
		public void CallBack(Texture texture, int index = 0) {
			Debugger.Log("SetImageList CallBack : index is ", index);
			this.texture[index] = texture;
//To the end of loading
			for (int i = 0; i < this.texture.Length; i++) {
				if (this.texture[i] == null) { 
//I was not finished if there is any left
					return;
				}
			}
			
//Restart Analisys
			if (isOnSkipFinish)
			{
				actor.StartSkip();
			} else {
				actor.StartAnalyze();
			}
//Setting position
			SetPosition();
//Texture set on the UITexture
			ToDrawAction();
		}
		public void CallBack0(Texture tex) { CallBack(tex, 0); }
		public void CallBack1(Texture tex) { CallBack(tex, 1); }
		public void CallBack2(Texture tex) { CallBack(tex, 2); }
		public void CallBack3(Texture tex) { CallBack(tex, 3); }
		public void CallBack4(Texture tex) { CallBack(tex, 4); }
		/// <summary>
		/// "p" is read as "x,y". X accepts c, l or r; Y accepts c, t or b. An "n/d" value centres
		/// the texture at that fraction of the area, and any other value is taken as pixels. For
		/// example, with width 960 and texture width 200, "c" gives (960-200)/2 = 380, and "1/4"
		/// gives 960*1/4 - 200/2 = 140. Without "p", both coordinates stay at the 0 set by Set.
		/// </summary>
		public void SetPosition() {
			if (OPTION.ContainsKey("p")) {
				string pos = OPTION["p"];
				string[] poss = pos.Split(',');
				if (poss[0].CompareTo("c") == 0) {
					posX = (int)((Setting.rectForCentering.width - texture[0].width) / 2f);
				}else if (poss[0].CompareTo("l") == 0) {
					posX = 0;
				}else if (poss[0].CompareTo("r") == 0) {
					posX = (int)(Setting.rectForCentering.width - texture[0].width);
				}else if (poss[0].Contains("/")) {
					string[] work = poss[0].Split('/');
					posX = (int)(Setting.rectForCentering.width * ObnedorTools.ToInt(work[0], 0) / ObnedorTools.ToInt(work[1], 0) - texture[0].width / 2);
				}else {
					posX = ObnedorTools.ToInt(poss[0], 0);
				}
				if (poss[1].CompareTo("c") == 0) {
					posY = (int)((Setting.rectForCentering.height - texture[0].height) / 2f);
				} else if (poss[1].CompareTo("t") == 0) {
					posY = 0;
				} else if (poss[1].CompareTo("b") == 0) {
					posY = (int)Setting.rectForCentering.height - texture[0].height;
				}else if (poss[1].Contains("/")) {
					string[] work = poss[1].Split('/');
					posY = (int)(Setting.rectForCentering.height * ObnedorTools.ToInt(work[0], 0) / ObnedorTools.ToInt(work[1], 0) - texture[0].height / 2);
				}else {
					posY = ObnedorTools.ToInt(poss[1], 0);
				}
			}
		}
		public void ToDrawAction() {
			if (texture != null) {
				// The whole group is moved through the parent of the lowest-depth target. Y is
				// negated, so a larger posY moves the images down.
				trgt[0].transform.parent.transform.localPosition = new Vector3(posX, -posY, trgt[0].transform.parent.transform.localPosition.z);
				
				int i;
				// Targets beyond the number of textures are cleared and hidden. Each shown target
				// gets a white tint and is scaled through ActorUtility.
				for (i = 0; i < trgt.Length; ++i) {
					if (i < texture.Length) {
						trgt[i].mainTexture = texture[i];
						trgt[i].gameObject.SetActive(true);
						trgt[i].color = sp.GetColor (ScriptsParameter.Col.white);
						ActorUtility.ScaleTexture(trgt[i]);
					} else {
						trgt[i].mainTexture = null;
						trgt[i].gameObject.SetActive(false);
					}
				}
			}
		}
		
		const float alphaTime_Slow = 0.5f;
		const float alphaTime_Short = 0.1f;


		string Layer;
		int posX;
		int posY;
		/// <summary>
		/// Texture slots filled by the load callbacks, or the textures already on the layer for a
		/// show-only request.
		/// </summary>
		Texture[] texture;
		ScriptsParameter sp;
		bool bOnlyOn;
		string[] filenames;
		bool isOnSkipFinish = false;
		
		Dictionary<string, string> OPTION; //---option object 
		UITexture[] trgt;
	}
}
