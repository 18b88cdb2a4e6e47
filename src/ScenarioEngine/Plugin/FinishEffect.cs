/*
 * Do is empty, so this command is accepted and has no effect.
 */
using UnityEngine;
using System.Collections.Generic;

namespace ScenarioEngine.Plugin
{
	public class FinishEffect : Plugin
	{
		public FinishEffect(Actor actor) : base(actor)
		{
		}

		public override void Do(Dictionary<string, string> option, Actor.SystemOption systemOption){
		}
	}
}
