/*
 * Lets the player set text line count and character interval with two sliders while a preview
 * layer replays a sample string. Awake loads the saved values, maps them onto slider positions and
 * applies them to the shared Setting.text. The slider callbacks only update fields; the preview
 * loop applies changes when each playback ends, and OnClose saves the values and stops the loop.
 */
using UnityEngine;
using System.Collections.Generic;
using ScenarioEngine;
using Obnedor;

namespace Obnedor
{
    /// <summary>
    /// システム関連ポップアップ
    /// </summary>
	public class ConfigPopup : MonoBehaviour
	{
	    [SerializeField] private UISlider FontSizeSlider;
	    [SerializeField] private UISlider FontIntervalSlider;
		protected CommonManager commonManager;
		protected DataManager dataManager;

		[SerializeField] private ScenarioEngine.ContinuousTextLayer textLayer;
		private bool isClosing;

		private string viewTextLayerString;
		protected int currentTextLayerNumOfLine;
		protected float currentTextLayerInterval;

		private ScenarioEngine.Setting.Text currentTextLayerSetting;

		protected Color textLayerColor = new Color(0f, 0f, 0f, 1f);
		private int textLayerWidth = 502;
		private int textLayerHeight;
		private int textLayerDepth;
		private int lengthNumOfLine;
		private float lengthInterval;

		protected virtual void Awake()
		{
		    commonManager = CommonManager.GetInstance();
		    dataManager = commonManager.GetOptionManager<DataManager>();
		    currentTextLayerNumOfLine = dataManager.systemSaveData.FontNumOfLine;
		    currentTextLayerInterval = dataManager.systemSaveData.FontInterval;

			Setting.Initialize();
			// A negative saved value falls back to the default in Setting.text after Initialize.
			if(currentTextLayerNumOfLine < 0){
				currentTextLayerNumOfLine = Setting.text.numOfLine;
			}
			if(currentTextLayerInterval < 0){
				currentTextLayerInterval = Setting.text.interval;
			}

			var textLayerBg = textLayer.transform.parent.GetComponent<UIWidget>();
			textLayerHeight = textLayerBg.height;
			// One depth above the background so the preview draws on top of it.
			textLayerDepth = textLayerBg.depth + 1;
			textLayer.depth = textLayerDepth;

			lengthNumOfLine = 9;
			lengthInterval = 0.099f;

		    // Line count maps inversely: MIN_LINE gives slider 1 and MIN_LINE+9 gives 0. The
		    // interval maps the same way, MIN_INTERVAL to 1 and MIN_INTERVAL+0.099 to 0.
		    FontSizeSlider.value = (float)(lengthNumOfLine - (currentTextLayerNumOfLine - Setting.Text.MIN_LINE)) / lengthNumOfLine;
		    FontIntervalSlider.value = 1 - (currentTextLayerInterval - Setting.Text.MIN_INTERVAL) / lengthInterval;

			SetTextSetting(currentTextLayerNumOfLine, currentTextLayerInterval);

		    Localization.language = dataManager.systemSaveData.Language;

		    UILayoutManager layoutManager = GetComponent<UILayoutManager>();
			if(layoutManager){
				layoutManager.ChangeLayout(commonManager.isUseVibrate ? 0 : 1);
			}

			textLayer.IsDisableOutLine = true;
		}

		protected virtual void Start(){
			ResetTextLayer();
		}

		protected virtual void Update(){
		}

		public void OnFontSizeChange(){
		    // Inverse of Awake's mapping, truncated by the int cast: slider 0.5 gives
		    // MIN_LINE+9-4, i.e. MIN_LINE+5, and slider 1 gives MIN_LINE.
		    currentTextLayerNumOfLine = Setting.Text.MIN_LINE + lengthNumOfLine - (int)(lengthNumOfLine * FontSizeSlider.value);
		}

		public void OnFontIntervalChange(){
		    // Slider 0.5 gives MIN_INTERVAL+0.0495; slider 0 gives the largest interval.
		    currentTextLayerInterval = Setting.Text.MIN_INTERVAL + lengthInterval * (1 - FontIntervalSlider.value);
		}

		public virtual void OnClose(){
			// The flag stops the pending ResetTextLayer from restarting playback; the values are
			// saved even if they are unchanged.
			isClosing = true;
			Debug.Log("on close to save");
		    dataManager.systemSaveData.SetFontNumOfLine(currentTextLayerNumOfLine);
		    dataManager.systemSaveData.SetFontInterval(currentTextLayerInterval);
			textLayer.Clear();
		}


		private void ResetTextLayer(){
			if(isClosing){
				return;
			}

			// The snapshot of the settings used for this playback is compared against the slider
			// values once it ends.
			var textConfig = currentTextLayerSetting;

			textLayer.Initialize(textLayerWidth, textLayerHeight);

			viewTextLayerString = Localization.Get("option_preview_text");
			var character = CreateTextList(viewTextLayerString, textConfig);

			textLayer.Clear();
			textLayer.AppendLeftContinuously(character, Setting.text.interval, ()=>{
				// Changes made mid-playback take effect only at the next cycle, which starts 0.5
				// seconds after this one ends.
				if(textConfig.numOfLine != currentTextLayerNumOfLine || textConfig.interval != currentTextLayerInterval){
					SetTextSetting(currentTextLayerNumOfLine, currentTextLayerInterval);
				}
				Utility.DelayUpdate(0.5f, ()=>{
					ResetTextLayer();
				});
			});
		}

		private void SetTextSetting(int numOfLine, float interval)
		{
			Setting.text.numOfLine = numOfLine;
			// Interval is assigned after ResetSetting, so the passed-in value is the one left in
			// place.
			Setting.text.ResetSetting();
			Setting.text.interval = interval;
			currentTextLayerSetting = Setting.text;
		}

		private List<Character> CreateTextList(string str, Setting.Text textConfig)
		{
			var character = new List<Character>();
			// Each UTF-16 code unit becomes its own Character; an empty string yields an empty
			// list.
			for (var i = 0; i < str.Length; i++)
			{
				var chara = ScenarioEngine.Character.Create(str.Substring(i, 1), textConfig.size, textConfig.cellWidth,
				    textConfig.cellHeight, false, textLayerColor);
			    character.Add(chara);
			}

			return character;
		}
	}
}
