/*
 * Waits for a tap: it stops script analysis, starts the page cursor animation and registers
 * OnTouch for no-move, time-over and downward flicks. OnTouch unregisters all three, ends the
 * cursor animation and resumes analysis. Under forced skip, the wait is skipped unless the page is
 * unread.
 */
using System.Collections.Generic;

namespace ScenarioEngine.Plugin
{
	/// <summary>
	/// ページ送り待ち: 改ページカーソルを出して、タップ(または下フリック)されるまで止める
	/// 強制スキップ中で既読なら待たない
	/// </summary>
	public class TouchController : Plugin
	{
		private Cursor cursor;

		public TouchController(Actor actor) : base(actor)
		{
		}

		public override void Do(Dictionary<string, string> option, Actor.SystemOption systemOption){
			if (actor.isForceTextSkip && !StateController.isDeterSkip) {
				return;
			}

			actor.StopAnalyzeUntilTouch();
			StartCursor();
			Flicker.Register(Flicker.Direction.NoMove, OnTouch);
			Flicker.Register(Flicker.Direction.TimeOver, OnTouch);
			Flicker.Register(Flicker.Direction.Down, OnTouch);
		}

		private void OnTouch(){
			// All three are unregistered on the first event, so one gesture resumes analysis only
			// once.
			Flicker.Unregister(Flicker.Direction.NoMove, OnTouch);
			Flicker.Unregister(Flicker.Direction.TimeOver, OnTouch);
			Flicker.Unregister(Flicker.Direction.Down, OnTouch);
			if (cursor != null) {
				cursor.OnEndAnimation();
			}
			actor.StartAnalyzeWithTouch();
		}

		private void StartCursor(){
			if (cursor == null) {
				CursorLayer layer = LayerManager.GetPageCursorLayer();
				if (layer == null || string.IsNullOrEmpty(layer.prefabName)) {
					return;
				}
				// The cursor is created once and reused; with no cursor layer or prefab name, the
				// wait still happens with no cursor.
				cursor = Utility.InstantiatePrefabFromResource<Cursor>(layer.prefabName, layer.gameObject);
			}
			cursor.OnStartAnimation();
		}
	}
}
