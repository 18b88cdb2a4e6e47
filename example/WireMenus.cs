// The menu scenes' wiring that their Unity scenes held: the main menu's shop object, the gallery's thumbnail button, the flowchart's title atlases, the debug scene's buttons.
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

namespace Example
{
	public static partial class SceneTable
	{
		// MainMenu: the shop's object (the billing answers find it by its name; ShopObject reads its PaymentManager).
		static void WireMainMenuSceneManager(MainMenuSceneManager menu)
		{
			var shop = new GameObject("ShopObject");
			shop.AddComponent<Obnedor.PaymentManager>();
			shop.AddComponent<Obnedor.ShopObject>();
		}

		// Gallery: the view's first thumbnail button (GalleryView copies it for each picture) in its grid, with its picture, icons and button.
		static void WireGallerySceneManager(GallerySceneManager gallery)
		{
			var view = (GalleryView)FieldOf(gallery, "view0");
			var grid = Child(view.gameObject, "Grid");
			var button = Child(grid, "GalleryButton");
			var frame = button.AddComponent<GalleryButtonFrame>();
			frame.thumTexture = Child(button, "Thumbnail").AddComponent<UITexture>();
			frame.NewIcon = Child(button, "New");
			frame.LockIcon = Child(button, "Lock");
			frame.LockIcon.AddComponent<UISprite>().spriteName = "lock";
			frame.menubutton = Child(button, "Button");
			SetField(view, "menuButtonBase", button);
		}

		// Flowchart: the chapters' title atlases (used when no downloaded one is there).
		static void WireFlowchartSceneManager(FlowchartSceneManager scene)
		{
			var atlases = new List<UIAtlas>();
			for (int i = 1; i <= 8; i++) {
				atlases.Add(Child(scene.Flowchart.gameObject, "flowchart" + i + "titleatlas").AddComponent<UIAtlas>());
			}
			scene.Flowchart.titleAtlas = atlases.ToArray();
		}

		// DebugScene: the chapter list (a pick changes the scenario list), the scenario list and the buttons, each calling its method of the scene.
		static void WireDebugSceneManager(DebugSceneManager debug)
		{
			var chapters = (UIPopupList)FieldOf(debug, "ChapterPopupList");
			for (int i = 0; i <= 8; i++) {
				chapters.items.Add("cp" + i);
			}
			chapters.value = "cp0";
			chapters.onChange.Add(new EventDelegate(debug.OnChangeChapter));
			var buttons = new Dictionary<string, EventDelegate.Callback> {
				{ "ChangeChapter", debug.OnChangeChapter }, { "FlagSet", debug.OnFlgSet }, { "FlagClear", debug.OnFlgClear },
				{ "CP1Clear", debug.OnCP1ClearButton }, { "CP2Clear", debug.OnCP2ClearButton }, { "CP3Clear", debug.OnCP3ClearButton },
				{ "CP4Clear", debug.OnCP4ClearButton }, { "CP5Clear", debug.OnCP5ClearButton }, { "CP6Clear", debug.OnCP6ClearButton },
				{ "CP7Clear", debug.OnCP7ClearButton }, { "CP8Clear", debug.OnCP8ClearButton }, { "EndingClear", debug.OnEndingClearButton },
				{ "CPAllReset", debug.OnCPAllResetButton }, { "FeatherAllReset", debug.OnFeatherAllResetButton },
				{ "CCallOpen", debug.OnCCallOpen }, { "Return", debug.OnRetuenButton },
			};
			foreach (var button in buttons) {
				AddButton(debug, button.Key, button.Value);
			}
		}

		// Debug (resources check): its return button.
		static void WireDebugSceneManager2(DebugSceneManager2 debug)
		{
			AddButton(debug, "Return", debug.OnReturn);
		}

		static GameObject Child(GameObject parent, string name)
		{
			var child = new GameObject(name);
			child.transform.parent = parent.transform;
			return child;
		}

		static object FieldOf(object target, string field)
		{
			return target.GetType().GetField(field, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance).GetValue(target);
		}
	}
}
