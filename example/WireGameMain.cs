// GameMain's scene wiring: the Setting object, the engine's RootLayer and listeners pointing at GameMain, the touch area.
using ScenarioEngine;
using UnityEngine;

namespace Example
{
	public static partial class SceneTable
	{
		/// <summary>
		/// Build finds this method by reflection as "Wire" plus the manager type's short name. It
		/// needs a ScenarioEngine component under GameMain that carries all five listener
		/// components, because a missing one fails inside Listen.
		/// </summary>
		static void WireGameMain(GameMain game)
		{
			Host.CreateSceneObject("Setting", typeof(Setting));
			var engine = game.GetComponentInChildren<ScenarioEngine.ScenarioEngine>();
			var rootLayer = new GameObject("RootLayer");
			rootLayer.transform.parent = engine.transform;
			rootLayer.AddComponent<Layer>();
			// Each listener is pointed at GameMain's GameObject and given the name of the GameMain
			// method that receives that event.
			Listen(engine.GetComponent<SaveDataListener>(), game, "OnSave");
			Listen(engine.GetComponent<ExternalCommandListener>(), game, "OnExternalCommand");
			Listen(engine.GetComponent<ExceptionListener>(), game, "OnException");
			Listen(engine.GetComponent<FileWriteControlListener>(), game, "OnFileWriteChange");
			Listen(engine.GetComponent<SaveFinishedListener>(), game, "OnAutoSaveFinished");

			var flicker = game.gameObject.AddComponent<Flicker>();
			// One tap reaches the flicker as a press followed at once by a release.
			AddTouchArea(game).onClick.Add(new EventDelegate(() => { flicker.MouseDown(); flicker.MouseUp(); }));
		}

		static void Listen(ListenerBase listener, Component target, string function)
		{
			listener.listener = target.gameObject;
			listener.functionName = function;
		}
	}
}
