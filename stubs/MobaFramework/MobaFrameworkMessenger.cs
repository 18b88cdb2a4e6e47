// Stand-in for the MobaFramework SDK's Unity side: delivers the SDK's answers to the callback objects on a later frame, as UnitySendMessage does.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Obnedor.MobaFrameworkUnity
{
	public class MobaFrameworkMessenger : MonoBehaviour
	{
		static MobaFrameworkMessenger instance;
		static readonly Queue<Action> pending = new Queue<Action>();

		/// <summary>Queues an answer to the component of target that implements T.</summary>
		internal static void Send<T>(GameObject target, string method, Action<T> answer) where T : class
		{
			Post(() => Deliver(target, method, answer));
		}

		/// <summary>Queues an answer to the component implementing T of the GameObject named gameObjectName (looked up at delivery).</summary>
		internal static void Send<T>(string gameObjectName, string method, Action<T> answer) where T : class
		{
			Post(() => Deliver(GameObject.Find(gameObjectName), method, answer));
		}

		/// <summary>Queues an answer to run on a later frame.</summary>
		internal static void Post(Action answer)
		{
			if (instance == null) {
				// a new world (the old messenger went with it): answers meant for the old one are dropped
				pending.Clear();
				GameObject go = new GameObject("MobaFrameworkMessenger");
				DontDestroyOnLoad(go);
				instance = go.AddComponent<MobaFrameworkMessenger>();
			}
			pending.Enqueue(answer);
		}

		static void Deliver<T>(GameObject target, string method, Action<T> answer) where T : class
		{
			if (target != null) {
				// Only the first component implementing T is called. UnitySendMessage calls the
				// named method on every component that has it.
				foreach (MonoBehaviour component in target.GetComponents<MonoBehaviour>()) {
					T callback = component as T;
					if (callback != null) {
						Debug.Log("MobaFramework: " + method + " -> " + target.name);
						answer(callback);
						return;
					}
				}
			}
			Debug.LogWarning("MobaFramework: no " + typeof(T).Name + " to receive " + method);
		}

		void Update()
		{
			for (int n = pending.Count; n > 0; n--) {
				pending.Dequeue()();
			}
		}
	}
}
