/*
 * Forwards a script command's full option dictionary to the registered external listener, and does
 * nothing when no listener is registered.
 */
using System.Collections.Generic;

namespace ScenarioEngine.Plugin
{
	/// <summary>
	/// スクリプトからのコマンドを外部(ExternalCommandListener)へ伝える
	/// </summary>
	public class ExternalCommand : Plugin
	{
		public ExternalCommand(Actor actor) : base(actor)
		{
		}

		public override void Do(Dictionary<string, string> option, Actor.SystemOption systemOption){
			if (ScenarioEngine.externalCommandListener != null) {
				ScenarioEngine.externalCommandListener.OnExternalCommand(option);
			}
		}
	}
}
