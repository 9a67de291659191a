// Stand-in for the GameAnalytics SDK: each event is kept in a list a test can read, and logged.
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

namespace GameAnalyticsSDK
{
	public static class GameAnalytics
	{
		/// <summary>
		/// Every event sent, one line each, e.g. "Design ButtonClicked:Options:Leaderboards",
		/// "Progression Fail:Quest:DefeatMonster 10", "Resource Sink Gold 500 HeroRaffle NewHero".
		/// </summary>
		public static List<string> events = new List<string>();

		public static void NewDesignEvent(string eventName)
		{
			Record("Design " + eventName);
		}

		public static void NewDesignEvent(string eventName, float eventValue)
		{
			Record("Design " + eventName + " " + eventValue.ToString(CultureInfo.InvariantCulture));
		}

		public static void NewProgressionEvent(GAProgressionStatus progressionStatus, string progression01, string progression02)
		{
			Record("Progression " + progressionStatus + ":" + progression01 + ":" + progression02);
		}

		public static void NewProgressionEvent(GAProgressionStatus progressionStatus, string progression01, string progression02, int score)
		{
			Record("Progression " + progressionStatus + ":" + progression01 + ":" + progression02 + " " + score);
		}

		public static void NewResourceEvent(GAResourceFlowType flowType, string currency, float amount, string itemType, string itemId)
		{
			Record("Resource " + flowType + " " + currency + " " + amount.ToString(CultureInfo.InvariantCulture) + " " + itemType + " " + itemId);
		}

		private static void Record(string line)
		{
			events.Add(line);
			Debug.Log("[GameAnalytics] " + line);
		}
	}
}
