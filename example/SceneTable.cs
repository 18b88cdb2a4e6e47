// The host's part of Unity: which manager class each scene of the game holds, and the scene wiring no code creates.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

namespace Example
{
	public static partial class SceneTable
	{
		public static readonly Dictionary<string, Type> managers = new Dictionary<string, Type>
		{
			{ "Title", typeof(TitleSceneManager) },
			{ "GameMain", typeof(ScenarioEngine.GameMain) },
			{ "MainMenu", typeof(MainMenuSceneManager) },
			{ "Option", typeof(OptionSceneManager) },
			{ "Gallery", typeof(GallerySceneManager) },
			{ "Load", typeof(LoadSceneManager) },
			{ "Flowchart", typeof(FlowchartSceneManager) },
			{ "Endlist", typeof(EndlistSceneManager) },
			{ "DebugScene", typeof(DebugSceneManager) },
			{ "Debug", typeof(DebugSceneManager) },
			{ "DebugResourcesScene", typeof(DebugSceneManager2) },
		};

		/// <summary>Host.SceneBuilder: builds the named scene; false for a scene the game has no manager for.</summary>
		public static bool Build(string name)
		{
			Type manager;
			if (!managers.TryGetValue(name, out manager)) {
				return false;
			}
			Component scene = Host.CreateSceneObject(name, manager);
			// the scene's own wiring, where it has some: a method Wire<ManagerClass> of this class
			MethodInfo wire = typeof(SceneTable).GetMethod("Wire" + manager.Name, BindingFlags.NonPublic | BindingFlags.Static);
			if (wire != null) {
				wire.Invoke(null, new object[] { scene });
			}
			return true;
		}

		/// <summary>The screen-wide touch area: a tap on the screen is a click on it (`tap` in the host).</summary>
		public static UIEventTrigger AddTouchArea(Component scene)
		{
			var area = new GameObject(TouchArea);
			area.transform.parent = scene.transform;
			return area.AddComponent<UIEventTrigger>();
		}
		public const string TouchArea = "TouchArea";

		// Title: the touch on the screen goes to OnDisplay; the intro animation's end starts the light and allows the touch.
		static void WireTitleSceneManager(TitleSceneManager title)
		{
			AddTouchArea(title).onClick.Add(new EventDelegate(title.OnDisplay));
			var animation = new GameObject("TitleAnimation");
			animation.transform.parent = title.transform;
			var tween = animation.AddComponent<TweenAlpha>();
			tween.enabled = false;
			tween.duration = 2f;
			tween.onFinished.Add(new EventDelegate(title.OnFinishLightAnimation));
			tween.onFinished.Add(new EventDelegate(title.OnFinishTitleAnimation));
			SetField(title, "animationObjects", new[] { animation });
		}

		internal static void SetField(object target, string field, object value)
		{
			target.GetType().GetField(field, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance).SetValue(target, value);
		}

		public static void Register()
		{
			Host.SceneBuilder = Build;
			Host.levelNames = new[] { "Title" };
		}
	}
}
