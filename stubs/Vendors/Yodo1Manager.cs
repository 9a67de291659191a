// Stand-in for the publisher's SDK (ads, analytics, sign-in, cloud save, leaderboards, achievements, notifications, online params, KTPlay, rating, recording).
using System;
using System.Collections.Generic;
using UnityEngine;

public class Yodo1Manager
{
	/// <summary>
	/// Ads are never ready. Only a test may set this, to make a shown video ad succeed.
	/// </summary>
	public static bool adsAvailableForTests = false;

	/// <summary>Analytics events, missions, rewards, purchases and debug points, one line each.</summary>
	public static List<string> analytics = new List<string>();
	public static List<string> toasts = new List<string>();
	/// <summary>Scores reported to a leaderboard, e.g. "Total 42".</summary>
	public static List<string> leaderboardScores = new List<string>();
	/// <summary>Everything else asked of the SDK: ads shown, leaderboards opened, rating, KTPlay, recording, purchases.</summary>
	public static List<string> requests = new List<string>();

	private static Yodo1Manager instance = new Yodo1Manager();

	public static Yodo1Manager Instance
	{
		get { return instance; }
	}

	// The services are offered, and each one refuses or fails when used.
	public bool LeaderboardSupport
	{
		get { return true; }
	}

	public bool GooglePlayServiceSupport
	{
		get { return true; }
	}

	public bool SaveGameToCloudSupport
	{
		get { return true; }
	}

	public void InitSDK()
	{
		Request("InitSDK");
	}

	// Ads

	public bool IsVideoAdReady()
	{
		return adsAvailableForTests;
	}

	public void ShowInterstitialAd()
	{
		Request("ShowInterstitialAd " + (adsAvailableForTests ? "shown" : "not ready"));
	}

	public void ShowVideoAd(Action<bool> callback)
	{
		Request("ShowVideoAd " + (adsAvailableForTests ? "watched" : "not ready"));
		callback(adsAvailableForTests);
	}

	// Sign-in

	public bool UserIsSignedIn()
	{
		return false;
	}

	public void UserLogin(Action<bool, bool> callback)
	{
		Request("UserLogin refused");
		if (callback != null)
		{
			callback(false, false);
		}
	}

	public void UserLogout(Action<bool, bool> callback)
	{
		Request("UserLogout");
		if (callback != null)
		{
			callback(false, false);
		}
	}

	// Cloud save

	public void SaveGameToCloud(string data, Action<bool> callback)
	{
		Request("SaveGameToCloud failed");
		callback(false);
	}

	public void LoadGameFromCloud(Action<bool, string> callback)
	{
		Request("LoadGameFromCloud failed");
		callback(false, null);
	}

	// Online params

	public bool GetOnlineParam(string key, bool defaultValue)
	{
		return defaultValue;
	}

	// Purchases

	/// <summary>
	/// Purchases are never paid.
	/// </summary>
	public void Purchase(string productId, Action<string, bool> callback = null)
	{
		Request("Purchase " + productId + " unpaid");
		if (callback != null)
		{
			callback(productId, false);
		}
	}

	/// <summary>
	/// Nothing was ever bought from this store, so nothing comes back.
	/// </summary>
	public void RestorePurchases(Action<List<string>> callback)
	{
		Request("RestorePurchases none");
		callback(new List<string>());
	}

	// Sharing

	public void Share(string text, Texture2D image)
	{
		Request("Share " + text + (image != null ? " with image" : string.Empty));
	}

	// Leaderboards and achievements

	public void UpdateScore(LeaderboardType leaderboard, long score)
	{
		string line = leaderboard + " " + score;
		leaderboardScores.Add(line);
		Debug.Log("[Yodo1Manager] UpdateScore " + line);
	}

	/// <summary>
	/// Null opens the list of every leaderboard.
	/// </summary>
	public void OpenLeaderboard(LeaderboardType? leaderboard)
	{
		Request("OpenLeaderboard " + (leaderboard.HasValue ? leaderboard.Value.ToString() : "all"));
	}

	public void OpenAchievement()
	{
		Request("OpenAchievement");
	}

	public void UnlockAchievementStep(AchievementType achievement, int step = 1)
	{
		Debug.Log("[Yodo1Manager] UnlockAchievementStep " + achievement + " " + step);
	}

	// Analytics

	public void AnalyticsEvent(AnalyticsType type, string value = null)
	{
		Analytics("Event " + type + (value != null ? " " + value : string.Empty));
	}

	public void AnalyticsEvent(string eventName, Dictionary<string, object> properties)
	{
		Analytics("Event " + eventName + (properties != null ? " " + properties.Count + " properties" : string.Empty));
	}

	public void AnalyticsMission(int mission, AnalyticsMissionStatus status)
	{
		Analytics("Mission " + mission + " " + status);
	}

	public void AnalyticsReward(int amount, AnalyticsType type, string reason)
	{
		Analytics("Reward " + type + " " + amount + (reason != null ? " " + reason : string.Empty));
	}

	public void AnalyticsPurchase(AnalyticsType type, int count, int price)
	{
		Analytics("Purchase " + type + " " + count + " " + price);
	}

	public void DebugPoint(string point)
	{
		Analytics("DebugPoint " + point);
	}

	// Notifications and toasts

	public void SendNotification(string text, DateTime time)
	{
		Debug.Log("[Yodo1Manager] SendNotification " + time.ToString("yyyy-MM-dd HH:mm:ss") + " " + text);
	}

	public void CancelAllNotification()
	{
		Debug.Log("[Yodo1Manager] CancelAllNotification");
	}

	public void ShowToast(string message)
	{
		toasts.Add(message);
		Debug.Log("[Yodo1Manager] ShowToast " + message);
	}

	// KTPlay, rating and recording

	public void KTPlayLogin()
	{
		Request("KTPlayLogin");
	}

	public void KTPlayShow()
	{
		Request("KTPlayShow");
	}

	public void KTPlayShowInterstitialNotification(GamePosition position)
	{
		Request("KTPlayShowInterstitialNotification " + position);
	}

	public void KTPlaySetNotificationEnabled(bool enabled)
	{
		Request("KTPlaySetNotificationEnabled " + enabled);
	}

	public void RateGame()
	{
		Request("RateGame");
	}

	public void RecordingVideo()
	{
		Request("RecordingVideo not supported");
	}

	private static void Analytics(string line)
	{
		analytics.Add(line);
		Debug.Log("[Yodo1Manager] " + line);
	}

	private static void Request(string line)
	{
		requests.Add(line);
		Debug.Log("[Yodo1Manager] " + line);
	}
}
