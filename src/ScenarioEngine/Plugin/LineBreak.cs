/*
 * Starts a new text line. While skipping, a white newline is appended to the current text layer;
 * otherwise the current continuous text layer is moved to its next line.
 */
using UnityEngine;
using System.Collections.Generic;

namespace ScenarioEngine.Plugin
{
	public class LineBreak : Plugin
	{
		public LineBreak(Actor actor) : base(actor)
		{
		}
		
		public override void Skip(Dictionary<string, string> option, Actor.SystemOption systemOption){
			SkipHelper.AddText(LayerManager.GetCurrentTextLayer<TextLayer>(), "\n", Color.white);
		}

		public override void OnSkipFinish(){
		}
		
		public override void Do(Dictionary<string, string> option, Actor.SystemOption systemOption){
			ContinuousTextLayer layer = LayerManager.GetCurrentTextLayer<ContinuousTextLayer>();
			layer.ForceNextLine();
		}
	}
}
