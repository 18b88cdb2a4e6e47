using System.Collections.Generic;

namespace ScenarioEngine
{
	public class ExternalCommandListener : ListenerBase
	{
		/// <summary>
		/// Calls the external command.
		/// </summary>
		/// <param name='commandName'>
		/// Command name.
		/// </param>
		public void OnExternalCommand(Dictionary<string, string> commandName)
		{
			// The whole dictionary goes as one argument, so the receiving method takes a
			// Dictionary<string, string>.
			Tell(listener, functionName, commandName);
		}
	}
}
