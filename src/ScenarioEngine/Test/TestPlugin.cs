/*
 * Minimal plugin whose Do ignores its options and returns at once.
 */
using System.Collections.Generic;
using ScenarioEngine.Plugin;

namespace ScenarioEngine.Test
{
	public class TestPlugin : Plugin.Plugin
	{
		public TestPlugin(Actor actor) : base(actor) { }

		public override void Do(Dictionary<string, string> option, Actor.SystemOption systemOption)
		{
			return;
		}
	}
}
