/*
 * Applies equal, plus or minus to one flag. It uses the global flags when the "global" key is
 * present, whatever its value, and the autosave flags otherwise.
 */
using System.Collections.Generic;
using ScenarioEngine.Plugin;

namespace ScenarioEngine.Plugin{
public class FlagController : FlagBase {

	public FlagController( Actor actor ) : base ( actor ){
		//nothing
	}

	public override void Do(Dictionary<string, string> option, Actor.SystemOption systemOption) {
		Dictionary<string, string> flags = null;
		if (option.ContainsKey(GLOBAL)) {
			flags = SaveData.system.flags;
		} else {
			flags = SaveData.autosave.flags;
		}

		Update(option, systemOption, flags);
	}
}

}
