// Stand-in of the Unity engine: UnityEngine.Events (delegates and events with runtime listeners).
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
	public delegate void UnityAction();
	public delegate void UnityAction<T0>(T0 arg0);
	public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

	[Serializable]
	public class UnityEvent
	{
		// Listeners added while playing; a copy of the event starts without them.
		[NonSerialized] private readonly List<UnityAction> listeners = new List<UnityAction>();
		// Calls that a scene or prefab holds; a copy of the event keeps them, aimed at the copy's own objects.
		[SerializeField] private List<PersistentCall> persistentCalls = new List<PersistentCall>();

		public void AddListener(UnityAction call)
		{
			listeners.Add(call);
		}

		/// <summary>Stand-in only: what the editor writes for a call set in a scene or prefab (a method of an object).</summary>
		public void AddPersistentListener(UnityAction call)
		{
			persistentCalls.Add(new PersistentCall { target = (Object)call.Target, methodName = call.Method.Name });
		}

		public void Invoke()
		{
			foreach (PersistentCall call in persistentCalls.ToArray())
			{
				if (call.target != null)
					call.target.GetType().GetMethod(call.methodName, Type.EmptyTypes).Invoke(call.target, null);
			}
			foreach (UnityAction call in listeners.ToArray())
				call();
		}
	}

	[Serializable]
	internal class PersistentCall
	{
		[SerializeField] internal Object target;
		[SerializeField] internal string methodName;
	}

	[Serializable]
	public class UnityEvent<T0>
	{
		// Listeners added while playing; a copy of the event starts without them.
		[NonSerialized] private readonly List<UnityAction<T0>> listeners = new List<UnityAction<T0>>();

		public void AddListener(UnityAction<T0> call)
		{
			listeners.Add(call);
		}

		public void Invoke(T0 arg0)
		{
			foreach (UnityAction<T0> call in listeners.ToArray())
				call(arg0);
		}
	}

	[Serializable]
	public class UnityEvent<T0, T1>
	{
	}
}
