// Stand-in of the Unity engine: PlayerPrefs, kept in playerprefs.json under Application.persistentDataPath.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
	/// <summary>Values live in memory and reach the file on Save (or on Application.Quit); a new persistentDataPath reloads them.</summary>
	public static class PlayerPrefs
	{
		/// <summary>
		/// This stub keeps values as typed strings in a JSON file under persistentDataPath, unlike
		/// Unity, which uses each platform's own storage, such as the registry on Windows.
		/// </summary>
		private const string FileName = "playerprefs.json";

		private sealed class Entry
		{
			public string type { get; set; }
			public string value { get; set; }
		}

		private static Dictionary<string, Entry> s_Values;
		private static string s_LoadedFrom;

		private static string FilePath
		{
			get { return Path.Combine(Application.persistentDataPath, FileName); }
		}

		private static Dictionary<string, Entry> Values
		{
			get
			{
				string path = FilePath;
				if (s_Values == null || s_LoadedFrom != path)
				{
					s_Values = Read(path);
					s_LoadedFrom = path;
				}
				return s_Values;
			}
		}

		private static Dictionary<string, Entry> Read(string path)
		{
			if (File.Exists(path))
			{
				try
				{
					Dictionary<string, Entry> read = JsonSerializer.Deserialize<Dictionary<string, Entry>>(File.ReadAllText(path));
					if (read != null)
					{
						return new Dictionary<string, Entry>(read, StringComparer.Ordinal);
					}
				}
				catch (Exception e)
				{
					Console.Error.WriteLine("Warning: PlayerPrefs could not read " + path + ": " + e.Message);
				}
			}
			return new Dictionary<string, Entry>(StringComparer.Ordinal);
		}

		private static Entry Get(string key, string type)
		{
			Entry entry;
			return Values.TryGetValue(key, out entry) && entry.type == type ? entry : null;
		}

		public static int GetInt(string key, int defaultValue = 0)
		{
			Entry entry = Get(key, "int");
			int value;
			return entry != null && int.TryParse(entry.value, NumberStyles.Integer, CultureInfo.InvariantCulture, out value) ? value : defaultValue;
		}

		public static float GetFloat(string key, float defaultValue = 0f)
		{
			Entry entry = Get(key, "float");
			float value;
			return entry != null && float.TryParse(entry.value, NumberStyles.Float, CultureInfo.InvariantCulture, out value) ? value : defaultValue;
		}

		public static string GetString(string key, string defaultValue = "")
		{
			Entry entry = Get(key, "string");
			return entry != null ? entry.value : defaultValue;
		}

		public static void SetInt(string key, int value)
		{
			Values[key] = new Entry { type = "int", value = value.ToString(CultureInfo.InvariantCulture) };
		}

		public static void SetFloat(string key, float value)
		{
			Values[key] = new Entry { type = "float", value = value.ToString("R", CultureInfo.InvariantCulture) };
		}

		public static void SetString(string key, string value)
		{
			Values[key] = new Entry { type = "string", value = value ?? string.Empty };
		}

		public static bool HasKey(string key)
		{
			return Values.ContainsKey(key);
		}

		public static void Save()
		{
			Dictionary<string, Entry> values = Values;
			string path = FilePath;
			Directory.CreateDirectory(Path.GetDirectoryName(path));
			File.WriteAllText(path, JsonSerializer.Serialize(values, new JsonSerializerOptions { WriteIndented = true }));
		}

		/// <summary>Forgets the values in memory (unsaved ones are lost, as when the app is killed); the file is read again on next use.</summary>
		internal static void ClearCache()
		{
			s_Values = null;
			s_LoadedFrom = null;
		}
	}
}
