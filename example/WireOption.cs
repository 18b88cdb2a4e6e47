// Option scene: its buttons, the member-ID frame and the text-settings panel (ConfigPopup) the scene held.
using UnityEngine;

namespace Example
{
	public static partial class SceneTable
	{
		static void WireOptionSceneManager(OptionSceneManager option)
		{
			// the member-ID label sits in its own frame, which Start hides
			var frame = new GameObject("MemberIDFrame");
			frame.transform.parent = option.transform;
			var memberId = new GameObject("MemberIDLabel");
			memberId.transform.parent = frame.transform;
			SetField(option, "MemberIDLabel", memberId.AddComponent<UILabel>());

			AddButton(option, "OperationButton", option.OnOperationButton);
			AddButton(option, "SerialCodeButton", option.OnInputSerialCodeButton);
			AddButton(option, "HandoverButton", option.OnHandoverButton);
			AddButton(option, "InquiryButton", option.OnInquiryButton);
			AddButton(option, "RestoreItemButton", option.OnRestoreItemButton);
			AddButton(option, "AgreementButton", option.OnAgreementButton);
			AddButton(option, "OfficialSiteButton", option.OnOfficialSiteButton);

			// text settings: two sliders (each calling its change handler), a preview text layer on its background, a close button
			var panel = new GameObject("ConfigPopup");
			panel.SetActive(false);
			panel.transform.parent = option.transform;
			var config = panel.AddComponent<Obnedor.ConfigPopup>();
			var sizeSlider = Child(panel, "FontSizeSlider").AddComponent<UISlider>();
			var intervalSlider = Child(panel, "FontIntervalSlider").AddComponent<UISlider>();
			var background = Child(panel, "TextBg").AddComponent<UISprite>();
			background.height = 160;
			var textLayer = Child(background.gameObject, "TextLayer").AddComponent<ScenarioEngine.ContinuousTextLayer>();
			SetField(config, "FontSizeSlider", sizeSlider);
			SetField(config, "FontIntervalSlider", intervalSlider);
			sizeSlider.onChange.Add(new EventDelegate(config.OnFontSizeChange));
			intervalSlider.onChange.Add(new EventDelegate(config.OnFontIntervalChange));
			SetField(config, "textLayer", textLayer);
			AddButton(config, "ConfigCloseButton", config.OnClose);
			panel.SetActive(true);
		}

		static void AddButton(Component parent, string name, EventDelegate.Callback onClick)
		{
			Child(parent.gameObject, name).AddComponent<UIEventTrigger>().onClick.Add(new EventDelegate(onClick));
		}
	}
}
