// Stand-in of the Unity engine: Application (data folders, platform, language, log event, URLs, quitting).
using System;
using System.IO;

namespace UnityEngine
{
	public enum RuntimePlatform
	{
		IPhonePlayer = 8,
		Android = 11,
		WP8Player = 21,
		tvOS = 31
	}

	public enum SystemLanguage
	{
		Afrikaans = 0,
		Arabic = 1,
		Basque = 2,
		Belarusian = 3,
		Bulgarian = 4,
		Catalan = 5,
		Chinese = 6,
		Czech = 7,
		Danish = 8,
		Dutch = 9,
		English = 10,
		Estonian = 11,
		Faroese = 12,
		Finnish = 13,
		French = 14,
		German = 15,
		Greek = 16,
		Hebrew = 17,
		Hungarian = 18,
		Icelandic = 19,
		Indonesian = 20,
		Italian = 21,
		Japanese = 22,
		Korean = 23,
		Latvian = 24,
		Lithuanian = 25,
		Norwegian = 26,
		Polish = 27,
		Portuguese = 28,
		Romanian = 29,
		Russian = 30,
		SerboCroatian = 31,
		Slovak = 32,
		Slovenian = 33,
		Spanish = 34,
		Swedish = 35,
		Thai = 36,
		Turkish = 37,
		Ukrainian = 38,
		Vietnamese = 39,
		ChineseSimplified = 40,
		ChineseTraditional = 41,
		Unknown = 42
	}

	public static class Application
	{
		public delegate void LogCallback(string condition, string stackTrace, LogType type);

		public static event LogCallback logMessageReceived;

		private static readonly string s_DefaultDataPath = Path.Combine(Path.GetTempPath(), "game-data");
		private static bool s_Dispatching;

		/// <summary>The folder for saves and PlayerPrefs; the host or a test sets it.</summary>
		public static string persistentDataPath { get; set; } = s_DefaultDataPath;

		public static string dataPath
		{
			get { return AppContext.BaseDirectory; }
		}

		public static bool isPlaying
		{
			get { return true; }
		}

		public static bool isEditor { get; set; }

		public static RuntimePlatform platform { get; set; } = RuntimePlatform.Android;

		public static SystemLanguage systemLanguage { get; set; } = SystemLanguage.English;

		public static int targetFrameRate { get; set; } = -1;

		/// <summary>Nothing is opened.</summary>
		public static void OpenURL(string url)
		{
		}

		/// <summary>Sends OnApplicationQuit to the scripts and saves PlayerPrefs, as a quitting player does; the process goes on.</summary>
		public static void Quit()
		{
			Engine.BroadcastApplicationQuit();
			PlayerPrefs.Save();
		}

		/// <summary>Nothing is rendered, so no file is written.</summary>
		public static void CaptureScreenshot(string filename)
		{
		}

		/// <summary>Raises logMessageReceived; a log made from inside a handler is written but not sent again.</summary>
		internal static void RaiseLog(string condition, string stackTrace, LogType type)
		{
			LogCallback handlers = logMessageReceived;
			if (handlers == null || s_Dispatching)
			{
				return;
			}
			s_Dispatching = true;
			try
			{
				foreach (LogCallback handler in handlers.GetInvocationList())
				{
					try
					{
						handler(condition, stackTrace, type);
					}
					catch (Exception e)
					{
						Engine.exceptions.Add(e);
						Console.Error.WriteLine("Exception: " + e);
					}
				}
			}
			finally
			{
				s_Dispatching = false;
			}
		}

		internal static void Reset()
		{
			logMessageReceived = null;
			s_Dispatching = false;
			isEditor = false;
			platform = RuntimePlatform.Android;
			systemLanguage = SystemLanguage.English;
			targetFrameRate = -1;
		}
	}
}
