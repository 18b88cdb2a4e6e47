/*
 * Records, in the global flags, the furthest page reached in the current script, keyed by the
 * script's file name. It only ever raises the stored page, and it writes through FlagController's
 * equal operation with the global key present.
 */
using System.Collections.Generic;
using ScenarioEngine.Plugin;

namespace ScenarioEngine.Plugin{
public class FilenameFlag : FlagController {

	public const string PREFFIX = "ps_";

	public FilenameFlag( Actor actor ) : base ( actor ){
		//nothing
	}

	public override void Do(Dictionary<string, string> option, Actor.SystemOption systemOption) {
		string num = string.Empty;
		if (option.ContainsKey ("num")) {
			num = "_" + option ["num"];
		}

		string scriptName = SaveData.autosave.script;
		// For script "ch1.txt" and num "2", the key is "ps_ch1_2"; without num it is "ps_ch1".
		string flagKey = PREFFIX + scriptName.Substring (0, scriptName.LastIndexOf (".")) + num;

		bool isInit = SaveData.system.flags.ContainsKey(flagKey);
		// E.g. with a stored "12", current page 15 writes 15, while current page 10 leaves 12 in
		// place.
		if (!isInit || (isInit && SaveData.autosave.page > int.Parse (SaveData.system.flags [flagKey]))) {
			Dictionary<string, string> tmpOption = new Dictionary<string, string> ();
			tmpOption.Add("def", flagKey);
			tmpOption.Add("op", EQUAL);
			tmpOption.Add ("v", SaveData.autosave.page.ToString());
			tmpOption.Add (GLOBAL, string.Empty);

			base.Do (tmpOption, systemOption);
		}
	}
}

}
