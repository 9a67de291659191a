// Stand-in of the Unity engine: MonoBehaviour (the script lifecycle, coroutines and Invoke).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public class MonoBehaviour : Behaviour
	{
		internal readonly Engine.Callbacks m_Callbacks;
		internal bool m_Awoken;
		internal bool m_Started;
		internal bool m_StartQueued;
		// True between OnEnable and OnDisable: awake, enabled and active in the hierarchy.
		internal bool m_EnabledState;
		// True during Awake, where an active and enabled script already counts as active and enabled.
		private bool m_Awaking;
		internal readonly List<Coroutine> m_Coroutines = new List<Coroutine>();

		/// <summary>
		/// This stub lets a plain constructor run and lists the behaviour with Engine, unlike
		/// Unity, which warns when a MonoBehaviour is created with new and expects AddComponent
		/// instead.
		/// </summary>
		public MonoBehaviour()
		{
			m_Callbacks = Engine.Callbacks.For(GetType());
			Engine.s_Behaviours.Add(this);
		}

		internal override bool IsActiveAndEnabled()
		{
			return m_EnabledState || (m_Awaking && m_Enabled);
		}

		internal override void OnActivated()
		{
			if (m_Destroyed || m_Destroying)
			{
				return;
			}
			if (!m_Awoken)
			{
				m_Awoken = true;
				m_Awaking = true;
				Engine.Call(this, m_Callbacks.awake);
				m_Awaking = false;
				if (m_Destroyed || !m_GameObject.activeInHierarchy)
				{
					return;
				}
			}
			if (m_Enabled && !m_EnabledState)
			{
				EnterEnabled();
			}
		}

		internal override void OnDeactivated()
		{
			if (m_EnabledState)
			{
				ExitEnabled();
			}
			StopAllCoroutines();
		}

		internal override void OnEnabledChanged()
		{
			if (!m_Awoken || m_Destroyed || m_Destroying || !m_GameObject.activeInHierarchy)
			{
				return;
			}
			if (m_Enabled && !m_EnabledState)
			{
				EnterEnabled();
			}
			else if (!m_Enabled && m_EnabledState)
			{
				ExitEnabled();
			}
		}

		private void EnterEnabled()
		{
			m_EnabledState = true;
			if (!m_Started && !m_StartQueued)
			{
				m_StartQueued = true;
				Engine.s_StartQueue.Add(this);
			}
			Engine.Call(this, m_Callbacks.onEnable);
		}

		private void ExitEnabled()
		{
			m_EnabledState = false;
			Engine.Call(this, m_Callbacks.onDisable);
		}

		// ---- Coroutines ----

		public Coroutine StartCoroutine(IEnumerator routine)
		{
			if (routine == null)
			{
				Debug.LogError("Coroutine couldn't be started: the routine is null.");
				return null;
			}
			return Coroutine.Start(this, routine, null);
		}

		public Coroutine StartCoroutine(string methodName)
		{
			return StartCoroutine(methodName, null);
		}

		/// <summary>Starts the named coroutine method (private ones and base classes' included) with one optional argument.</summary>
		public Coroutine StartCoroutine(string methodName, object value)
		{
			MethodInfo method = Engine.Callbacks.FindMethod(GetType(), methodName, value == null ? 0 : 1);
			if (method == null && value == null)
			{
				method = Engine.Callbacks.FindMethod(GetType(), methodName, 1);
			}
			if (method == null || !typeof(IEnumerator).IsAssignableFrom(method.ReturnType))
			{
				Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
				return null;
			}
			if (!Coroutine.CanStartOn(this))
			{
				return null;
			}
			object[] args = method.GetParameters().Length == 0 ? null : new[] { value };
			IEnumerator routine;
			try
			{
				routine = (IEnumerator)method.Invoke(this, BindingFlags.DoNotWrapExceptions, null, args, null);
			}
			catch (Exception e)
			{
				Engine.ReportException(e, this);
				return null;
			}
			return Coroutine.Start(this, routine, methodName);
		}

		public void StopCoroutine(IEnumerator routine)
		{
			if (routine == null)
			{
				return;
			}
			foreach (Coroutine coroutine in m_Coroutines.ToArray())
			{
				if (coroutine.m_Routine == routine)
				{
					coroutine.Stop();
				}
			}
		}

		public void StopCoroutine(Coroutine routine)
		{
			if (routine != null && routine.m_Owner == this)
			{
				routine.Stop();
			}
		}

		/// <summary>Stops the coroutines of this behaviour that were started by this name.</summary>
		public void StopCoroutine(string methodName)
		{
			foreach (Coroutine coroutine in m_Coroutines.ToArray())
			{
				if (coroutine.m_MethodName == methodName)
				{
					coroutine.Stop();
				}
			}
		}

		public void StopAllCoroutines()
		{
			if (m_Coroutines.Count == 0)
			{
				return;
			}
			foreach (Coroutine coroutine in m_Coroutines.ToArray())
			{
				coroutine.Stop();
			}
		}

		// ---- Invoke ----

		/// <summary>Calls the named method (no parameters) after time seconds of game time.</summary>
		public void Invoke(string methodName, float time)
		{
			MethodInfo method = Engine.Callbacks.FindMethod(GetType(), methodName, 0);
			if (method == null)
			{
				Debug.LogError("Trying to Invoke method: " + GetType().Name + "." + methodName + " couldn't be called.");
				return;
			}
			Engine.s_Invokes.Add(new Engine.Invocation { owner = this, method = method, time = Time.time + Math.Max(0f, time) });
		}

		public void CancelInvoke()
		{
			foreach (Engine.Invocation invocation in Engine.s_Invokes)
			{
				if (invocation.owner == (object)this)
				{
					invocation.cancelled = true;
				}
			}
		}
	}
}
