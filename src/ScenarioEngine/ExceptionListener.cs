namespace ScenarioEngine
{
	public class ExceptionListener : ListenerBase
	{
		/// <summary>
		/// Calls the exception.
		/// </summary>
		/// <param name='e'>
		/// E.
		/// string == errorType
		/// object == errorData
		/// </param>
		public void OnException(ScenarioEngineException e)
		{
			// The exception object itself is the one argument sent, so the receiving method takes
			// a ScenarioEngineException.
			Tell(listener, functionName, e);
		}
	}
}
