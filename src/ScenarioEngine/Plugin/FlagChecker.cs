/*
 * Runs an if/else block over the global flags when the option "global" is present, and over the
 * autosave flags otherwise. Skip also evaluates the block, so the branch choice holds while
 * skipping.
 */
using System.Collections.Generic;
using ScenarioEngine.Plugin;

namespace ScenarioEngine.Plugin{
public class FlagChecker : FlagBase {

	public FlagChecker( Actor actor ) : base ( actor ){
		//nothing
	}

	public override void Skip(Dictionary<string, string> option, Actor.SystemOption systemOption) {
		Do(option, systemOption);
	}

	public override void Do(Dictionary<string, string> option, Actor.SystemOption systemOption) {
		Dictionary<string, string> flags = null;
		if (option.ContainsKey(GLOBAL)) {
			flags = SaveData.system.flags;
		} else {
			flags = SaveData.autosave.flags;
		}
		DoIfElse(option, systemOption, flags);
	}
}

}
