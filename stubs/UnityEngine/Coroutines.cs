// Stand-in of the Unity engine: coroutines and what they wait on (null, WaitForSeconds, WaitForEndOfFrame, a nested routine, AsyncOperation).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class WaitForSeconds
	{
		internal readonly float m_Seconds;

		public WaitForSeconds(float seconds)
		{
			m_Seconds = seconds;
		}
	}

	public sealed class WaitForEndOfFrame
	{
	}

	public class AsyncOperation
	{
		internal AsyncOperation()
		{
		}

		public bool isDone { get; internal set; }

		public float progress { get; internal set; }
	}

	public sealed class Coroutine
	{
		internal enum Wait
		{
			None,
			NextFrame,
			Seconds,
			EndOfFrame,
			Routine,
			Operation
		}

		// Every running coroutine in the order they were started.
		internal static readonly List<Coroutine> s_All = new List<Coroutine>();

		internal readonly MonoBehaviour m_Owner;
		internal readonly IEnumerator m_Routine;
		internal readonly string m_MethodName;
		internal bool m_Done;
		internal Wait m_Wait;
		internal int m_YieldFrame;
		internal float m_ResumeTime;
		internal AsyncOperation m_Operation;
		internal Coroutine m_Child;
		internal List<Coroutine> m_Waiters;

		private Coroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
		{
			m_Owner = owner;
			m_Routine = routine;
			m_MethodName = methodName;
		}

		/// <summary>Runs the routine at once up to its first yield.</summary>
		internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine, string methodName)
		{
			if (!Object.IsAlive(owner) || owner.m_Destroying || !CanStartOn(owner))
			{
				return null;
			}
			Coroutine coroutine = Create(owner, routine, methodName);
			coroutine.Step();
			return coroutine;
		}

		/// <summary>Whether the owner's GameObject is active in the hierarchy; logs Unity's error if not.</summary>
		internal static bool CanStartOn(MonoBehaviour owner)
		{
			if (owner.m_GameObject.activeInHierarchy)
			{
				return true;
			}
			Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
			return false;
		}

		/// <summary>A new coroutine of the owner, counted among its and the frame's coroutines (not run yet).</summary>
		private static Coroutine Create(MonoBehaviour owner, IEnumerator routine, string methodName)
		{
			Coroutine coroutine = new Coroutine(owner, routine, methodName);
			owner.m_Coroutines.Add(coroutine);
			s_All.Add(coroutine);
			return coroutine;
		}

		internal void Stop()
		{
			if (m_Done)
			{
				return;
			}
			m_Done = true;
			m_Owner.m_Coroutines.Remove(this);
		}

		private void Step()
		{
			if (m_Done)
			{
				return;
			}
			m_Wait = Wait.None;
			bool more;
			try
			{
				more = m_Routine.MoveNext();
			}
			catch (Exception e)
			{
				Engine.ReportException(e, m_Owner);
				Stop();
				return;
			}
			if (m_Done)
			{
				return;
			}
			if (!more)
			{
				Finish();
				return;
			}
			object current = m_Routine.Current;
			m_YieldFrame = Time.frameCount;
			if (current is WaitForSeconds seconds)
			{
				m_Wait = Wait.Seconds;
				m_ResumeTime = Time.time + seconds.m_Seconds;
			}
			else if (current is WaitForEndOfFrame)
			{
				m_Wait = Wait.EndOfFrame;
			}
			else if (current is Coroutine other)
			{
				WaitOn(other);
			}
			else if (current is IEnumerator nested)
			{
				// A yielded routine runs as a nested coroutine of the same behaviour.
				Coroutine child = Create(m_Owner, nested, null);
				WaitOn(child);
				child.Step();
			}
			else if (current is AsyncOperation operation && !operation.isDone)
			{
				m_Wait = Wait.Operation;
				m_Operation = operation;
			}
			else
			{
				m_Wait = Wait.NextFrame;
			}
		}

		private void WaitOn(Coroutine other)
		{
			if (other.m_Done)
			{
				m_Wait = Wait.NextFrame;
				return;
			}
			m_Wait = Wait.Routine;
			m_Child = other;
			if (other.m_Waiters == null)
			{
				other.m_Waiters = new List<Coroutine>();
			}
			other.m_Waiters.Add(this);
		}

		/// <summary>The routine ran to its end: whoever waited on it goes on at once.</summary>
		private void Finish()
		{
			Stop();
			if (m_Waiters == null)
			{
				return;
			}
			foreach (Coroutine waiter in m_Waiters.ToArray())
			{
				if (!waiter.m_Done && waiter.m_Wait == Wait.Routine && waiter.m_Child == this)
				{
					waiter.m_Child = null;
					waiter.Step();
				}
			}
		}

		private bool IsDue()
		{
			switch (m_Wait)
			{
				case Wait.NextFrame:
					return Time.frameCount > m_YieldFrame;
				case Wait.Seconds:
					return Time.frameCount > m_YieldFrame && Time.time >= m_ResumeTime;
				case Wait.Operation:
					return m_Operation.isDone;
				default:
					return false;
			}
		}

		/// <summary>The frame's pass after Update: coroutines waiting on a frame, on time or on an operation.</summary>
		internal static void RunFrame()
		{
			s_All.RemoveAll(c => c.m_Done);
			foreach (Coroutine coroutine in s_All.ToArray())
			{
				if (!coroutine.m_Done && coroutine.IsDue())
				{
					coroutine.Step();
				}
			}
		}

		/// <summary>The frame's last pass: coroutines waiting for the end of the frame.</summary>
		internal static void RunEndOfFrame()
		{
			List<Coroutine> waiting = s_All.FindAll(c => !c.m_Done && c.m_Wait == Wait.EndOfFrame);
			foreach (Coroutine coroutine in waiting)
			{
				if (!coroutine.m_Done && coroutine.m_Wait == Wait.EndOfFrame)
				{
					coroutine.Step();
				}
			}
		}
	}
}
