/*
 * Do is empty. FlagBase counts these tokens to find where each if block closes.
 */
using System.Collections.Generic;
using ScenarioEngine.Plugin;

namespace ScenarioEngine.Plugin{
public class FlagEnd : Plugin {
	public FlagEnd( Actor actor ) : base ( actor ){
		//nothing
	}

	public override void Do(Dictionary<string, string> option, Actor.SystemOption systemOption) {
	}
}

}
