// Stand-in of the Unity engine: the player loop that the host and the tests drive (a stand-in-only class).
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	/// <summary>
	/// Runs frames the way Unity orders them: Start for newly enabled scripts, FixedUpdate steps,
	/// Update, due Invokes, coroutines, LateUpdate, end-of-frame coroutines, then the destroys and
	/// scene loads asked for during the frame. Exceptions thrown by scripts are logged and kept in
	/// <see cref="exceptions"/>.
	/// </summary>
	public static class Engine
	{
		/// <summary>Every exception a script's callback or coroutine threw (logged, and the frame went on).</summary>
		public static readonly List<Exception> exceptions = new List<Exception>();

		internal sealed class PendingDestroy
		{
			public Object target;
			public float time;
		}

		internal sealed class Invocation
		{
			public MonoBehaviour owner;
			public MethodInfo method;
			public float time;
			public bool cancelled;
		}

		// Every live object, in creation order.
		internal static readonly List<Object> s_Live = new List<Object>();
		// Every MonoBehaviour, in creation order.
		internal static readonly List<MonoBehaviour> s_Behaviours = new List<MonoBehaviour>();
		internal static readonly List<MonoBehaviour> s_StartQueue = new List<MonoBehaviour>();
		internal static readonly List<PendingDestroy> s_PendingDestroy = new List<PendingDestroy>();
		internal static readonly List<Invocation> s_Invokes = new List<Invocation>();
		internal static bool s_InFrame;
		private static int s_DestroyedCount;

		public static void Frame(float deltaTime = 1f / 60f)
		{
			if (s_InFrame)
			{
				throw new InvalidOperationException("Engine.Frame was called from inside a frame.");
			}
			s_InFrame = true;
			try
			{
				Time.Advance(deltaTime);
				Input.BeginFrame();
				// Destroys asked for before this frame (a duplicate destroying itself in Awake) go before Start.
				RunDestroys();
				RunStarts();
				RunFixedUpdates();
				RunCallback(c => c.update);
				RunInvokes();
				Coroutine.RunFrame();
				RunCallback(c => c.lateUpdate);
				Coroutine.RunEndOfFrame();
				RunDestroys();
				if (SceneManager.ProcessPending())
				{
					RunDestroys();
				}
				Input.EndFrame();
				Compact();
			}
			finally
			{
				s_InFrame = false;
			}
		}

		/// <summary>Destroys every object without calling scripts, and resets the engine's statics, for a fresh test.</summary>
		public static void Reset()
		{
			foreach (Object o in s_Live.ToArray())
			{
				o.m_Destroyed = true;
				if (o is Transform t)
				{
					t.m_Parent = null;
					t.m_Children.Clear();
				}
				if (o is MonoBehaviour mb)
				{
					mb.m_EnabledState = false;
					mb.m_Coroutines.Clear();
				}
			}
			s_Live.Clear();
			s_Behaviours.Clear();
			s_StartQueue.Clear();
			s_PendingDestroy.Clear();
			s_Invokes.Clear();
			Coroutine.s_All.Clear();
			s_DestroyedCount = 0;
			exceptions.Clear();
			Time.Reset();
			Input.Reset();
			PlayerPrefs.ClearCache();
			SceneManager.Reset();
			Resources.Reset();
			Application.Reset();
			Screen.Reset();
			SystemInfo.Reset();
			QualitySettings.Reset();
		}

		// ---- Scripts' callbacks ----

		internal sealed class Callbacks
		{
			private static readonly Dictionary<Type, Callbacks> s_ByType = new Dictionary<Type, Callbacks>();
			// FindMethod's answers (null included) by type, name and parameter count.
			private static readonly Dictionary<(Type, string, int), MethodInfo> s_Methods = new Dictionary<(Type, string, int), MethodInfo>();

			public MethodInfo awake;
			public MethodInfo onEnable;
			public MethodInfo start;
			public MethodInfo update;
			public MethodInfo lateUpdate;
			public MethodInfo fixedUpdate;
			public MethodInfo onDisable;
			public MethodInfo onDestroy;
			public MethodInfo onApplicationQuit;

			internal static Callbacks For(Type type)
			{
				Callbacks callbacks;
				if (s_ByType.TryGetValue(type, out callbacks))
				{
					return callbacks;
				}
				callbacks = new Callbacks
				{
					awake = FindMethod(type, "Awake", 0),
					onEnable = FindMethod(type, "OnEnable", 0),
					start = FindMethod(type, "Start", 0),
					update = FindMethod(type, "Update", 0),
					lateUpdate = FindMethod(type, "LateUpdate", 0),
					fixedUpdate = FindMethod(type, "FixedUpdate", 0),
					onDisable = FindMethod(type, "OnDisable", 0),
					onDestroy = FindMethod(type, "OnDestroy", 0),
					onApplicationQuit = FindMethod(type, "OnApplicationQuit", 0)
				};
				s_ByType[type] = callbacks;
				return callbacks;
			}

			/// <summary>The most derived instance method of that name and parameter count, of any visibility, above MonoBehaviour.</summary>
			internal static MethodInfo FindMethod(Type type, string name, int parameterCount)
			{
				MethodInfo method;
				if (!s_Methods.TryGetValue((type, name, parameterCount), out method))
				{
					method = SearchMethod(type, name, parameterCount);
					s_Methods[(type, name, parameterCount)] = method;
				}
				return method;
			}

			private static MethodInfo SearchMethod(Type type, string name, int parameterCount)
			{
				for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
				{
					foreach (MethodInfo method in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					{
						if (method.Name == name && method.GetParameters().Length == parameterCount && !method.ContainsGenericParameters)
						{
							return method;
						}
					}
				}
				return null;
			}
		}

		/// <summary>Calls a script's method; what it throws is logged and kept, as Unity logs and goes on.</summary>
		internal static object Call(MonoBehaviour target, MethodInfo method, object[] args = null)
		{
			if (method == null)
			{
				return null;
			}
			try
			{
				return method.Invoke(target, BindingFlags.DoNotWrapExceptions, null, args, null);
			}
			catch (Exception e)
			{
				ReportException(e, target);
				return null;
			}
		}

		internal static void ReportException(Exception e, Object context)
		{
			exceptions.Add(e);
			Debug.LogExceptionInternal(e, context);
		}

		internal static Component CreateComponent(Type type, GameObject owner)
		{
			GameObject previous = GameObject.s_Constructing;
			GameObject.s_Constructing = owner;
			try
			{
				Component component = (Component)Activator.CreateInstance(type, true);
				component.m_GameObject = owner;
				return component;
			}
			catch (TargetInvocationException e)
			{
				ReportException(e.InnerException ?? e, owner);
				return null;
			}
			catch (MissingMethodException e)
			{
				ReportException(e, owner);
				return null;
			}
			finally
			{
				GameObject.s_Constructing = previous;
			}
		}

		// ---- Activation ----

		/// <summary>After a change to the GameObject's or its parents' active flags or parent: Activate or Deactivate if activeInHierarchy changed from wasActive.</summary>
		internal static void UpdateActive(GameObject go, bool wasActive)
		{
			bool nowActive = go.activeInHierarchy;
			if (wasActive == nowActive)
			{
				return;
			}
			if (nowActive)
			{
				Activate(go);
			}
			else
			{
				Deactivate(go);
			}
		}

		/// <summary>The GameObject became active in the hierarchy: Awake and OnEnable down its children, as they stay active.</summary>
		internal static void Activate(GameObject go)
		{
			if (go.m_Destroyed || !go.activeInHierarchy)
			{
				return;
			}
			foreach (Component component in go.m_Components.ToArray())
			{
				if (!go.activeInHierarchy || go.m_Destroyed)
				{
					return;
				}
				if (!component.m_Destroyed)
				{
					component.OnActivated();
				}
			}
			foreach (Transform child in go.m_Transform.m_Children.ToArray())
			{
				if (child.m_GameObject.m_ActiveSelf && (object)child.m_Parent == (object)go.m_Transform)
				{
					Activate(child.m_GameObject);
				}
			}
		}

		/// <summary>The GameObject stopped being active in the hierarchy: OnDisable down its children, coroutines stop.</summary>
		internal static void Deactivate(GameObject go)
		{
			if (go.m_Destroyed)
			{
				return;
			}
			foreach (Component component in go.m_Components.ToArray())
			{
				if (!component.m_Destroyed)
				{
					component.OnDeactivated();
				}
			}
			foreach (Transform child in go.m_Transform.m_Children.ToArray())
			{
				if (child.m_GameObject.m_ActiveSelf && !child.m_GameObject.activeInHierarchy)
				{
					Deactivate(child.m_GameObject);
				}
			}
		}

		// ---- Destroy ----

		internal static void DestroyNow(Object obj)
		{
			if (!Object.IsAlive(obj) || obj.m_Destroying)
			{
				return;
			}
			if (obj is GameObject go)
			{
				DestroyGameObject(go);
			}
			else if (obj is Transform)
			{
				Debug.LogError("Can't destroy Transform component of '" + obj.name + "'. If you want to destroy the game object, please call 'Destroy' on the game object instead. Destroying the transform component is not allowed.");
			}
			else if (obj is Component component)
			{
				DestroyComponent(component);
			}
			else
			{
				obj.m_Destroyed = true;
				s_DestroyedCount++;
			}
		}

		private static void CollectHierarchy(GameObject go, List<GameObject> into)
		{
			into.Add(go);
			foreach (Transform child in go.m_Transform.m_Children)
			{
				CollectHierarchy(child.m_GameObject, into);
			}
		}

		/// <summary>OnDisable for the whole hierarchy, then OnDestroy for each script that woke, then all of it is gone.</summary>
		private static void DestroyGameObject(GameObject go)
		{
			List<GameObject> hierarchy = new List<GameObject>();
			CollectHierarchy(go, hierarchy);
			foreach (GameObject node in hierarchy)
			{
				node.m_Destroying = true;
				foreach (Component component in node.m_Components)
				{
					component.m_Destroying = true;
				}
			}
			foreach (GameObject node in hierarchy)
			{
				foreach (Component component in node.m_Components.ToArray())
				{
					if (component is MonoBehaviour mb)
					{
						mb.OnDeactivated();
					}
				}
			}
			foreach (GameObject node in hierarchy)
			{
				foreach (Component component in node.m_Components.ToArray())
				{
					if (component is MonoBehaviour mb && mb.m_Awoken)
					{
						Call(mb, mb.m_Callbacks.onDestroy);
					}
				}
			}
			go.m_Transform.DetachInternal();
			foreach (GameObject node in hierarchy)
			{
				foreach (Component component in node.m_Components)
				{
					Forget(component);
				}
				node.m_Destroyed = true;
				s_DestroyedCount++;
			}
		}

		private static void DestroyComponent(Component component)
		{
			component.m_Destroying = true;
			if (component is MonoBehaviour mb)
			{
				mb.OnDeactivated();
				if (mb.m_Awoken)
				{
					Call(mb, mb.m_Callbacks.onDestroy);
				}
			}
			component.m_GameObject.m_Components.Remove(component);
			Forget(component);
		}

		private static void Forget(Component component)
		{
			component.m_Destroyed = true;
			s_DestroyedCount++;
			if (component is MonoBehaviour mb)
			{
				mb.m_EnabledState = false;
				mb.StopAllCoroutines();
				mb.CancelInvoke();
			}
		}

		/// <summary>Destroys what is due (a destroy asked for during OnDestroy is done in the same pass).</summary>
		private static void RunDestroys()
		{
			for (int pass = 0; pass < 16 && s_PendingDestroy.Count > 0; pass++)
			{
				List<PendingDestroy> due = new List<PendingDestroy>();
				s_PendingDestroy.RemoveAll(p =>
				{
					if (p.time > Time.time)
					{
						return false;
					}
					due.Add(p);
					return true;
				});
				if (due.Count == 0)
				{
					return;
				}
				foreach (PendingDestroy pending in due)
				{
					DestroyNow(pending.target);
				}
			}
		}

		/// <summary>Drops the destroyed from the engine's lists.</summary>
		private static void Compact()
		{
			if (s_DestroyedCount == 0)
			{
				return;
			}
			s_DestroyedCount = 0;
			s_Live.RemoveAll(o => o.m_Destroyed);
			s_Behaviours.RemoveAll(b => b.m_Destroyed);
			s_Invokes.RemoveAll(i => i.cancelled);
		}

		// ---- The frame's passes ----

		private static void RunStarts()
		{
			if (s_StartQueue.Count == 0)
			{
				return;
			}
			MonoBehaviour[] queue = s_StartQueue.ToArray();
			s_StartQueue.Clear();
			foreach (MonoBehaviour mb in queue)
			{
				mb.m_StartQueued = false;
				if (mb.m_Started || mb.m_Destroyed || !mb.m_EnabledState)
				{
					continue;
				}
				mb.m_Started = true;
				object result = Call(mb, mb.m_Callbacks.start);
				if (result is System.Collections.IEnumerator routine && mb.m_EnabledState)
				{
					mb.StartCoroutine(routine);
				}
			}
		}

		private static void RunFixedUpdates()
		{
			while (Time.NextFixedStep())
			{
				RunCallback(c => c.fixedUpdate);
			}
			Time.EndFixedSteps();
		}

		private static void RunCallback(Func<Callbacks, MethodInfo> pick)
		{
			MonoBehaviour[] behaviours = s_Behaviours.ToArray();
			foreach (MonoBehaviour mb in behaviours)
			{
				MethodInfo method = pick(mb.m_Callbacks);
				if (method != null && mb.m_Started && mb.m_EnabledState && !mb.m_Destroyed)
				{
					Call(mb, method);
				}
			}
		}

		private static void RunInvokes()
		{
			if (s_Invokes.Count == 0)
			{
				return;
			}
			Invocation[] invocations = s_Invokes.ToArray();
			foreach (Invocation invocation in invocations)
			{
				if (invocation.cancelled || invocation.time > Time.time)
				{
					continue;
				}
				invocation.cancelled = true;
				if (!invocation.owner.m_Destroyed)
				{
					Call(invocation.owner, invocation.method);
				}
			}
			s_Invokes.RemoveAll(i => i.cancelled);
		}

		/// <summary>Calls the named message on every active script (as Application.Quit does for OnApplicationQuit).</summary>
		internal static void BroadcastApplicationQuit()
		{
			foreach (MonoBehaviour mb in s_Behaviours.ToArray())
			{
				if (mb.m_EnabledState)
				{
					Call(mb, mb.m_Callbacks.onApplicationQuit);
				}
			}
		}
	}
}
