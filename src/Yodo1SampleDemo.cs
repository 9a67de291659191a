/*
 * Provides public handler methods that each write a line through Log and then call the matching
 * method on the Yodo1Manager.Instance singleton. Start resets the on-screen log through
 * ClearLogButton. Log writes to the Unity console and appends to logText, so logText must be
 * assigned before Start runs. Results that come back through callbacks are logged when the
 * callback fires.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class Yodo1SampleDemo : MonoBehaviour
{
	[SerializeField] private InputField purchaseID;
	[SerializeField] private Text logText;
	[SerializeField] private Dropdown analyticsDropdown;

	// Start is called before the first frame update
	void Start()
	{
		ClearLogButton();
	}

	// Update is called once per frame
	void Update()
	{

	}

	public void InitYodo1SdkButton()
	{
		Log($"InitSDK : ");
		Yodo1Manager.Instance.InitSDK();
	}

	public void ShowInterstitialADButton()
	{
		Log($"show Interstitial Ad");
		Yodo1Manager.Instance.ShowInterstitialAd();
	}

	public void ShowVideoButton()
	{
		Log($"Show Video");
		// The callback's bool decides which of the two lines gets logged.
		Yodo1Manager.Instance.ShowVideoAd(result => {
			if (result)
			{
				Log($"video Success");
			}
			else
			{
				Log($"video failed");
			}
		});
	}

	public void UserLoginButton()
	{
		Log($"User Login");
		// A cancelled login logs nothing. Only a sign-in that fails without being cancelled logs a
		// failure.
		Yodo1Manager.Instance.UserLogin((isSignedIn, isCancel) =>
		{
			if (isSignedIn)
			{
				Log($"User Login Success");
			}
			else if (!isCancel)
			{
				Log($"User Login failure");
			}
		});
	}

	public void UserLogoutButton()
	{
		Log($"User Logout");
		// Both callback flags are ignored, so any callback at all logs success.
		Yodo1Manager.Instance.UserLogout((isSignedIn, isCancel) =>
		{
			Log($"Logout Success");
		});
	}

	/// <summary>
	/// This handler only logs and makes no manager call. The same holds for CloseBannerAdButton.
	/// </summary>
	public void ShowBannerAdButton()
	{
		Log($"No Banner ads");
	}

	public void CloseBannerAdButton()
	{
		Log($"Close Banner Ads");
	}

	public void PurchaseButton()
	{
		Log($"purchaseId=={purchaseID.text}");
		// The input field text is passed unchanged, including when it is empty.
		Yodo1Manager.Instance.Purchase(purchaseID.text);
	}

	public void LeaderboardButton()
	{
		Log($"OpenLeaderboard");
		Yodo1Manager.Instance.OpenLeaderboard(null);
	}

	public void AchievementButton()
	{
		Log($"OpenAchievement");
		Yodo1Manager.Instance.OpenAchievement();
	}

	public void ClearLogButton()
	{
		logText.text = "Debug Log:";
	}

	public void KTPlayLogin()
	{
		Log("KTPlayLogin");
		Yodo1Manager.Instance.KTPlayLogin();
	}

	public void KTPlayShow()
	{
		Log("KTPlayShow");
		Yodo1Manager.Instance.KTPlayShow();
	}

	public void AnalyticsEvent()
	{
		Log($"AnalyticsEvent");
		// The event name is the dropdown's visible caption text, not its index.
		string eventName = analyticsDropdown.captionText.text;
		Yodo1Manager.Instance.AnalyticsEvent(eventName, (Dictionary<string, object>)null);
		Log($"AnalyticsEvent:{eventName}");
	}

	public void AnalyticsEventDropDown()
	{
		int dropDown = analyticsDropdown.value;
		string dropString = analyticsDropdown.captionText.text;
		// Only logs the selected index and caption, and sends no analytics.
		Log($"点击的{dropDown}个==={dropString}");
	}

	private void Log(string message, bool isError = false)
	{
		// Outside play mode, neither the console nor logText is touched.
		if (!Application.isPlaying)
		{
			return;
		}
		var finalLog = "[Yodo1SampleDemo] " + message;
		if (isError)
		{
			// The error path rebuilds the string, so there is no space between the tags and the
			// message.
			finalLog = "[Yodo1SampleDemo][Error]" + message;
			Debug.LogError(finalLog);
		}
		else
		{
			Debug.Log(finalLog);
		}
		// Each call adds one newline-prefixed line. The text keeps growing until ClearLogButton
		// resets it to the header.
		logText.text += ($"\n{finalLog}");
	}
}
