/*
 * Marks a chapter point as passed by writing "1" under a "cp_"-prefixed flag into both the
 * autosave and the system flag tables. The flag name comes from the default option value, or from
 * the current script filename when auto=filename is given. A token carrying the force-skip key has
 * that key removed and records nothing.
 */
using System.Collections.Generic;

namespace ScenarioEngine.Plugin
{
	/// <summary>
	/// チャプターポイント: 通過したことをフラグ(cp_～)に記録する
	/// ロード後のスキップ終了直後に、すでに通過済み(forceskip)なら何もしない
	/// </summary>
	public class ChapterController : Plugin
	{
		public const string PREFFIX = "cp_";
		private const string AUTO = "auto";
		private const string AUTO_FILENAME = "filename";
		private const string FLAG_ON = "1";

		public ChapterController(Actor actor) : base(actor)
		{
		}

		/// <summary>
		/// フラグ名: cp_ + def (auto=filenameならスクリプト名)
		/// </summary>
		public string GetFlagName(Dictionary<string, string> option){
			// A default value takes priority over auto, so <cp=ch1 auto=filename> gives "cp_ch1".
			if (option.ContainsKey(Parser.OPTION_DEFAULT_KEY)) {
				return PREFFIX + option[Parser.OPTION_DEFAULT_KEY];
			}
			if (option.ContainsKey(AUTO) && option[AUTO] == AUTO_FILENAME) {
				string script = actor.getCurrentScriptFilename();
				// Only the last extension is stripped: "a.b.txt" gives "cp_a.b", and a name with
				// no dot is used whole.
				int sep = script.LastIndexOf(".");
				return PREFFIX + (sep < 0 ? script : script.Substring(0, sep));
			}
			// An empty name tells Do to record nothing.
			return string.Empty;
		}

		public override void Do(Dictionary<string, string> option, Actor.SystemOption systemOption){
			if (option.ContainsKey(Parser.OPTION_FORCE_SKIP_KEY)) {
				option.Remove(Parser.OPTION_FORCE_SKIP_KEY);
				return;
			}
			string flagName = GetFlagName(option);
			if (string.IsNullOrEmpty(flagName)) {
				return;
			}
			// These are plain dictionary writes, so no save notification is sent here.
			SaveData.autosave.flags[flagName] = FLAG_ON;
			SaveData.system.flags[flagName] = FLAG_ON;
		}
	}
}
