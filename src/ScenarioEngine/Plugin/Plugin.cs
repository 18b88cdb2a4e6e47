/*
 * Base class for command handlers that holds the Actor and two parameter memories. A "fix" token
 * stores its other options as defaults, which ApplyFixedParam merges into every later token until
 * they are replaced. A "pair" token stores defaults that ApplyPairParam applies to the next token
 * only. Merging never overwrites a key the token gives itself.
 */
using System.Collections.Generic;
using System.Globalization;

namespace ScenarioEngine.Plugin {
	/// <summary>
	/// スクリプトのコマンドを実行するプラグインの基底クラス
	/// Actorがコマンドごとに一つ作り、トークンが来るたびにDo(スキップ中はSkip)を呼ぶ。
	/// 処理を待たせる場合はactor.StopAnalyze()して、終わったらactor.StartAnalyze()する。
	/// </summary>
	public abstract class Plugin {
		/// <summary>
		/// 以降の同じコマンドに足す固定値を登録するキー
		/// </summary>
		public const string FIXED_PARAM_KEY = "fix";
		/// <summary>
		/// 次の同じコマンド一回だけに足す値を登録するキー
		/// </summary>
		public const string PAIR_PARAM_KEY = "pair";

		protected Actor actor;
		/// <summary>
		/// Starts empty, so ApplyFixedParam before any registration adds nothing.
		/// </summary>
		private Dictionary<string, string> fixedParam = new Dictionary<string, string>();
		/// <summary>
		/// null means no pending pair, which is distinct from an empty set.
		/// </summary>
		private Dictionary<string, string> pairParam = null;

		public Plugin(Actor actor) {
			this.actor = actor;
		}

		public abstract void Do(Dictionary<string, string> option, Actor.SystemOption systemOption);

		/// <summary>
		/// セーブページまでのスキップ中に呼ばれる。何もしないコマンドはそのまま。
		/// </summary>
		public virtual void Skip(Dictionary<string, string> option, Actor.SystemOption systemOption) {
		}

		/// <summary>
		/// スキップが終わったときに呼ばれる
		/// </summary>
		public virtual void OnSkipFinish() {
		}

		/// <summary>
		/// fixが付いていたら、ほかの値を以降の固定値として登録する(値が無ければ解除)。
		/// </summary>
		/// <returns>登録した場合true</returns>
		protected bool RegistFixedParam(Dictionary<string, string> option) {
			if (!option.ContainsKey(FIXED_PARAM_KEY)) return false;
			// This replaces rather than merges: a bare <x fix> stores an empty set and clears the
			// earlier fixed values.
			fixedParam = CopyParam(option, FIXED_PARAM_KEY);
			return true;
		}

		/// <summary>
		/// 登録された固定値のうち、指定されていないものを足す
		/// </summary>
		protected void ApplyFixedParam(Dictionary<string, string> option) {
			// e.g. fixed {d=500, op=1} with token {d=200} gives {d=200, op=1}.
			MergeParam(option, fixedParam);
		}

		/// <summary>
		/// pairが付いていたら、ほかの値を次のコマンドと組にするため登録する。
		/// </summary>
		/// <returns>登録した場合true</returns>
		protected bool RegistPairParam(Dictionary<string, string> option) {
			if (!option.ContainsKey(PAIR_PARAM_KEY)) return false;
			pairParam = CopyParam(option, PAIR_PARAM_KEY);
			return true;
		}

		/// <summary>
		/// 組として登録された値のうち、指定されていないものを足して登録を消す
		/// </summary>
		protected void ApplyPairParam(Dictionary<string, string> option) {
			if (pairParam == null) return;
			MergeParam(option, pairParam);
			// Cleared after one use, so only the next token receives these values.
			pairParam = null;
		}

		public static float ParseFloat(string value, float defaultValue) {
			float result;
			// The invariant culture makes "1.5" parse the same under any locale; null, "" or bad
			// text return defaultValue.
			if (float.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out result)) {
				return result;
			}
			return defaultValue;
		}

		private static Dictionary<string, string> CopyParam(Dictionary<string, string> option, string markKey) {
			var param = new Dictionary<string, string>();
			foreach (var pair in option) {
				// Excluding the marker key keeps merged tokens from looking like fix or pair
				// tokens, and excluding the source command key keeps another token's command out
				// of the stored set.
				if (pair.Key == markKey || pair.Key == Parser.OPTION_SOURCE_COMMAND_KEY) continue;
				param[pair.Key] = pair.Value;
			}
			return param;
		}

		private static void MergeParam(Dictionary<string, string> option, Dictionary<string, string> param) {
			foreach (var pair in param) {
				if (!option.ContainsKey(pair.Key)) {
					option[pair.Key] = pair.Value;
				}
			}
		}
	}
}
