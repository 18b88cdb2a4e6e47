namespace ScenarioEngine
{
	/// <summary>
	/// File write control listener.
	/// </summary>
	public class FileWriteControlListener : ListenerBase
	{
		/// <summary>
		/// Raises the file write change event.
		/// </summary>
		/// <param name='enable'>
		/// Enable.
		/// </param>
		public void OnFileWriteChange(bool enable)
		{
			// The bool is boxed to object for SendMessage, and the receiving method takes a single
			// bool.
			Tell(listener, functionName, enable);
		}
	}
}
