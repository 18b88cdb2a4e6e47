namespace ScenarioEngine
{
	public class SaveDataListener : ListenerBase
	{
		/// <summary>
		/// Raises the save data update event.
		/// </summary>
		/// <param name='saveDataJsonString'>
		/// Save data json string.
		/// </param>
		public void OnSaveDataUpdate(string saveDataJsonString)
		{
			// The save data is passed on as the raw JSON string, without parsing.
			Tell(listener, functionName, saveDataJsonString);
		}
	}
}
