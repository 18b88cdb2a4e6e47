/*
 * Base for components that forward an event value to a set GameObject by SendMessage, doing
 * nothing when the target or method name is unset.
 */
using UnityEngine;

namespace ScenarioEngine
{
	public abstract class ListenerBase : MonoBehaviour
	{
		public string functionName;
		public GameObject listener;

		protected void Tell(GameObject listener, string functionName, object data)
		{
			// check
			if (listener == null)
			{
				return;
			}
			if (string.IsNullOrEmpty(functionName))
			{
				return;
			}
			
			listener.SendMessage(functionName, data);
		}
	}
}
