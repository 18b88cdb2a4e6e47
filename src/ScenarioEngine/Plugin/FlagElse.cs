/*
 * Do is empty. The token only marks where FlagBase splits an if block into its else branch.
 */
using System.Collections.Generic;
using ScenarioEngine.Plugin;

namespace ScenarioEngine.Plugin{
public class FlagElse : Plugin {
	public FlagElse( Actor actor ) : base ( actor ){
		//nothing
	}

	public override void Do(Dictionary<string, string> option, Actor.SystemOption systemOption) {
	}
}

}
