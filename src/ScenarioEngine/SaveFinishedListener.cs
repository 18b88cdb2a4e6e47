using System;

namespace ScenarioEngine
{
	/// <summary>
	/// Save finished listener.
	/// </summary>
	public class SaveFinishedListener : ListenerBase
	{
		public void RegistSaveFinishedAction(Action action)
		{
			// The callback itself is handed to the receiver, which decides when to invoke it.
			Tell(listener, functionName, action);
		}
	}
}
