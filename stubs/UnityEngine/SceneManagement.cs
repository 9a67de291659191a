// Stand-in of the Unity engine: UnityEngine.SceneManagement, loading the scenes the host registered as builders.
using System;
using System.Collections.Generic;

namespace UnityEngine.SceneManagement
{
	public static class SceneManager
	{
		private sealed class PendingLoad
		{
			public int index;
			public AsyncOperation operation;
			public int requestFrame;
		}

		private static readonly List<KeyValuePair<string, Action>> s_Scenes = new List<KeyValuePair<string, Action>>();
		private static readonly List<PendingLoad> s_Pending = new List<PendingLoad>();

		/// <summary>Registers a scene's builder (stand-in only); scenes get build indices in registration order.</summary>
		public static void Register(string name, Action builder)
		{
			KeyValuePair<string, Action> scene = new KeyValuePair<string, Action>(name, builder);
			int index = IndexOf(name);
			if (index >= 0)
			{
				s_Scenes[index] = scene;
			}
			else
			{
				s_Scenes.Add(scene);
			}
		}

		/// <summary>Loads the scene at the end of the frame (at once when called between frames).</summary>
		public static void LoadScene(string sceneName)
		{
			Request(IndexOf(sceneName), sceneName, null);
		}

		public static void LoadScene(int sceneBuildIndex)
		{
			Request(sceneBuildIndex, "#" + sceneBuildIndex, null);
		}

		/// <summary>Loads the scene at the end of the next frame; until then progress stands at 0.9.</summary>
		public static AsyncOperation LoadSceneAsync(string sceneName)
		{
			return Request(IndexOf(sceneName), sceneName, new AsyncOperation());
		}

		public static AsyncOperation LoadSceneAsync(int sceneBuildIndex)
		{
			return Request(sceneBuildIndex, "#" + sceneBuildIndex, new AsyncOperation());
		}

		private static int IndexOf(string name)
		{
			for (int i = 0; i < s_Scenes.Count; i++)
			{
				if (s_Scenes[i].Key == name)
				{
					return i;
				}
			}
			return -1;
		}

		private static AsyncOperation Request(int index, string label, AsyncOperation operation)
		{
			if (index < 0 || index >= s_Scenes.Count)
			{
				Debug.LogError("Scene '" + label + "' couldn't be loaded because it has not been added to the build settings.");
				return null;
			}
			if (operation == null && !Engine.s_InFrame)
			{
				Load(index);
				return null;
			}
			s_Pending.Add(new PendingLoad { index = index, operation = operation, requestFrame = Time.frameCount });
			return operation;
		}

		/// <summary>The frame's end: loads what is due. True if a scene was loaded.</summary>
		internal static bool ProcessPending()
		{
			bool loaded = false;
			foreach (PendingLoad pending in s_Pending.ToArray())
			{
				if (pending.operation != null && Time.frameCount <= pending.requestFrame)
				{
					pending.operation.progress = 0.9f;
					continue;
				}
				s_Pending.Remove(pending);
				Load(pending.index);
				if (pending.operation != null)
				{
					pending.operation.progress = 1f;
					pending.operation.isDone = true;
				}
				loaded = true;
			}
			return loaded;
		}

		/// <summary>Destroys every root not kept by DontDestroyOnLoad, then builds the scene.</summary>
		private static void Load(int index)
		{
			foreach (Object o in Engine.s_Live.ToArray())
			{
				if (o is GameObject go && !go.m_Destroyed && (object)go.transform.m_Parent == null && !go.m_Persistent)
				{
					Engine.DestroyNow(go);
				}
			}
			try
			{
				s_Scenes[index].Value();
			}
			catch (Exception e)
			{
				Engine.ReportException(e, null);
			}
		}

		internal static void Reset()
		{
			s_Scenes.Clear();
			s_Pending.Clear();
		}
	}
}
