// Stand-in of the Unity engine: Resources (data files read from a folder, other assets as the host registered them), TextAsset and ScriptableObject.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
	public class ScriptableObject : Object
	{
		public ScriptableObject()
		{
		}
	}

	public class TextAsset : Object
	{
		private readonly string m_Text;

		public TextAsset(string text)
		{
			m_Text = text ?? string.Empty;
			m_Name = string.Empty;
		}

		public string text
		{
			get { return m_Text; }
		}
	}

	public static class Resources
	{
		private static readonly Dictionary<string, Object> s_Registered = new Dictionary<string, Object>(StringComparer.Ordinal);
		private static readonly Dictionary<string, TextAsset> s_Loaded = new Dictionary<string, TextAsset>(StringComparer.Ordinal);

		/// <summary>The folder holding the data files (stand-in only): Load&lt;TextAsset&gt;("X") reads rootPath/X.* (any extension).</summary>
		public static string rootPath { get; set; } = Path.Combine(AppContext.BaseDirectory, "Resources");

		/// <summary>Makes an asset (a prefab, a ScriptableObject, a sprite...) loadable under the path (stand-in only).</summary>
		public static void Register(string path, Object asset)
		{
			s_Registered[Normalize(path)] = asset;
			GameObject go = Object.GameObjectOf(asset);
			if ((object)go != null)
			{
				// A prefab is not part of any scene: a scene load leaves it alone.
				go.transform.root.gameObject.m_Persistent = true;
			}
		}

		public static T Load<T>(string path) where T : Object
		{
			return (T)Load(path, typeof(T));
		}

		public static Object Load(string path)
		{
			return Load(path, typeof(Object));
		}

		private static Object Load(string path, Type type)
		{
			if (path == null)
			{
				return null;
			}
			string key = Normalize(path);
			Object asset;
			if (s_Registered.TryGetValue(key, out asset) && Object.IsAlive(asset))
			{
				if (type.IsInstanceOfType(asset))
				{
					return asset;
				}
				// A prefab is loaded as its root GameObject or as a component on that root.
				GameObject go = Object.GameObjectOf(asset);
				if ((object)go != null)
				{
					if (type == typeof(GameObject))
					{
						return go;
					}
					if (typeof(Component).IsAssignableFrom(type))
					{
						return go.GetComponent(type);
					}
				}
				return null;
			}
			if (type.IsAssignableFrom(typeof(TextAsset)))
			{
				return LoadText(key);
			}
			return null;
		}

		private static TextAsset LoadText(string key)
		{
			TextAsset loaded;
			if (s_Loaded.TryGetValue(key, out loaded) && Object.IsAlive(loaded))
			{
				return loaded;
			}
			string file = FindFile(key);
			if (file == null)
			{
				return null;
			}
			loaded = new TextAsset(File.ReadAllText(file));
			loaded.name = Path.GetFileNameWithoutExtension(file);
			s_Loaded[key] = loaded;
			return loaded;
		}

		private static string FindFile(string key)
		{
			if (string.IsNullOrEmpty(rootPath))
			{
				return null;
			}
			string full = Path.Combine(rootPath, key.Replace('/', Path.DirectorySeparatorChar));
			string folder = Path.GetDirectoryName(full);
			string stem = Path.GetFileName(full);
			if (folder == null || !Directory.Exists(folder) || stem.Length == 0)
			{
				return null;
			}
			List<string> matches = new List<string>();
			foreach (string candidate in Directory.GetFiles(folder))
			{
				if (Path.GetFileNameWithoutExtension(candidate) == stem && !candidate.EndsWith(".meta", StringComparison.Ordinal))
				{
					matches.Add(candidate);
				}
			}
			if (matches.Count == 0)
			{
				return null;
			}
			matches.Sort(StringComparer.Ordinal);
			return matches[0];
		}

		/// <summary>Every live object of the type: inactive ones and registered assets included.</summary>
		public static T[] FindObjectsOfTypeAll<T>() where T : Object
		{
			List<T> found = new List<T>();
			foreach (Object o in Engine.s_Live)
			{
				if (!o.m_Destroyed && o is T t)
				{
					found.Add(t);
				}
			}
			return found.ToArray();
		}

		private static string Normalize(string path)
		{
			return path.Replace('\\', '/').Trim('/');
		}

		internal static void Reset()
		{
			s_Registered.Clear();
			s_Loaded.Clear();
		}
	}
}
