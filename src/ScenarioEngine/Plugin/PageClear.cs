/*
 * Handles a page break by clearing the current text and, when autosave is enabled, saving through
 * AutoSave. During skip it only clears the text remembered by SkipHelper and saves. Do also sets
 * isTextSkip, so under forced skip the new page prints at once unless it is unread.
 */
using System.Collections.Generic;

namespace ScenarioEngine.Plugin
{
	/// <summary>
	/// 改ページ: 文章を消して、次のページとしてオートセーブする
	/// </summary>
	public class PageClear : Plugin
	{
		public PageClear(Actor actor) : base(actor)
		{
		}

		public override void Skip(Dictionary<string, string> option, Actor.SystemOption systemOption){
			SkipHelper.ClearText();
			// スキップ中はページ数だけ進む(SaveDataが知らせない)
			if (systemOption.isAutoSave) {
				AutoSave.Save(actor, null);
			}
		}

		public override void Do(Dictionary<string, string> option, Actor.SystemOption systemOption){
			TextLayer layer = LayerManager.GetCurrentTextLayer<TextLayer>();
			if (layer != null) {
				layer.Clear();
			}
			if (systemOption.isAutoSave) {
				AutoSave.Save(actor, null);
			}
			// 強制スキップ中で既読なら、新しいページの文章も一度に出す
			StateController.isTextSkip = actor.isForceTextSkip && !StateController.isDeterSkip;
		}
	}
}
