using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

/// <summary>
/// The game's platform layer: ads, purchases, leaderboards, notifications, recording and sharing
/// go through here to the publisher's SDK and the recording plugins.
/// </summary>
public class CollusionManager : Singleton<CollusionManager>
{
	[SerializeField]
	private bool allowPurchases = true;

	/// <summary>
	/// What a hero sold on its own shows as its price; a hero in a package shows the package's
	/// price instead.
	/// </summary>
	[SerializeField]
	private string heroDefaultPrice = "$0.99";

	/// <summary>
	/// Raised once for every TryPurchase with the id that was asked for, and whether it was paid.
	/// A paid purchase is already unlocked and saved when this is raised.
	/// </summary>
	public event Action<string, bool> onPurchaseResult;

	// The last snapshot taken for each kind of share.
	private Dictionary<ShareTextureType, Texture2D> shareTextures = new Dictionary<ShareTextureType, Texture2D>();

	public bool AllowPurchases
	{
		get
		{
			return allowPurchases;
		}
	}

	public bool IsAdReady
	{
		get
		{
			return Yodo1Manager.Instance.IsVideoAdReady();
		}
	}

	/// <summary>
	/// Local notifications exist on phones only.
	/// </summary>
	public bool NotificationSupport
	{
		get
		{
			return Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.Android;
		}
	}

	public bool RecordingSupport
	{
		get
		{
			return RecordingManager.CanRecord;
		}
	}

	/// <summary>
	/// The build's version, e.g. "1.0.0"; the save file keeps it to tell when the game was updated.
	/// </summary>
	public string VersionNumber
	{
		get
		{
			return typeof(CollusionManager).Assembly.GetName().Version.ToString(3);
		}
	}

	/// <summary>
	/// The day the build was made, e.g. "2017-03-21", taken from the game's assembly file.
	/// </summary>
	public string buildDate
	{
		get
		{
			return File.GetLastWriteTime(typeof(CollusionManager).Assembly.Location).ToString("yyyy-MM-dd");
		}
	}

	public string GetPurchaseText(Player player)
	{
		PurchasePackage package = Singleton<SaveManager>.Instance.GetPurchasePackage(player.id);
		if (package != null)
		{
			return GetPurchaseText(package);
		}
		return heroDefaultPrice;
	}

	public string GetPurchaseText(PurchasePackage package)
	{
		return package.defaultPrice;
	}

	/// <summary>
	/// The id is a package id or a hero id. The answer comes through onPurchaseResult.
	/// </summary>
	public void TryPurchase(string id, HeroPurchaseLocation location)
	{
		Debug.Log("Purchasing " + id + " from " + location);
		Yodo1Manager.Instance.Purchase(id, HandlePurchaseResult);
	}

	/// <summary>
	/// Every product the store gives back is unlocked again, and a package's coin bonus paid if it
	/// never was.
	/// </summary>
	public void RestorePurchases()
	{
		Yodo1Manager.Instance.RestorePurchases(ids =>
		{
			Debug.Log("Restored " + ids.Count + " purchases");
			foreach (string id in ids)
			{
				RewardPurchase(id);
			}
		});
	}

	private void HandlePurchaseResult(string id, bool success)
	{
		if (success)
		{
			RewardPurchase(id);
		}
		else
		{
			Debug.Log("Purchase of " + id + " was not paid");
		}
		if (onPurchaseResult != null)
		{
			onPurchaseResult(id, success);
		}
	}

	/// <summary>
	/// A package unlocks its heroes and pays its coin bonus once; any other id is a hero.
	/// </summary>
	private void RewardPurchase(string id)
	{
		PurchasePackage package = Singleton<SaveManager>.Instance.GetPurchasePackage(id);
		if (package != null)
		{
			package.purchased = true;
			foreach (string player in package.players)
			{
				Singleton<SaveManager>.Instance.UnlockSpecificCharacter(player);
			}
			Singleton<SaveManager>.Instance.PackageBonusReward(package.id);
		}
		else
		{
			Singleton<SaveManager>.Instance.UnlockSpecificCharacter(id);
		}
	}

	public void ShowAd(Action<bool> callback)
	{
		Yodo1Manager.Instance.ShowVideoAd(callback);
	}

	/// <summary>
	/// There is one leaderboard, the total of every hero's highscore. With a hero it opens that
	/// board, the one the hero's score counts towards; with none, the list of boards.
	/// </summary>
	public void ShowLeaderboards(Player player = null)
	{
		Yodo1Manager.Instance.OpenLeaderboard(player == null ? (LeaderboardType?)null : LeaderboardType.Total);
	}

	/// <summary>
	/// Called when the hero has a new highscore; reports the new total of all highscores.
	/// </summary>
	public void ReportScoreToLeaderboard(Player player)
	{
		Yodo1Manager.Instance.UpdateScore(LeaderboardType.Total, Singleton<SaveManager>.Instance.GetLootyScore());
	}

	/// <summary>
	/// Null until a snapshot of that kind has been taken.
	/// </summary>
	public Texture2D GetShareTexture(ShareTextureType type)
	{
		Texture2D texture;
		shareTextures.TryGetValue(type, out texture);
		return texture;
	}

	/// <summary>
	/// Renders the camera once at screen size and keeps the picture for the next share of this
	/// kind, replacing the one before.
	/// </summary>
	public void TakeSnapshotForSharing(Camera camera, ShareTextureType type)
	{
		int width = Screen.width;
		int height = Screen.height;

		RenderTexture renderTexture = new RenderTexture(width, height, 24);
		camera.targetTexture = renderTexture;
		camera.Render();

		RenderTexture.active = renderTexture;
		Texture2D texture = new Texture2D(width, height);
		texture.ReadPixels(new Rect(0, 0, width, height), 0, 0);
		texture.Apply();

		camera.targetTexture = null;
		RenderTexture.active = null;
		Destroy(renderTexture);

		Texture2D previous = GetShareTexture(type);
		if (previous != null)
		{
			Destroy(previous);
		}
		shareTextures[type] = texture;
	}

	/// <summary>
	/// The localized text takes the argument in its {0}, e.g. the score or the hero's name.
	/// </summary>
	public void OpenShareDialogWithTextAndShareTexture(string localizationID, string argument, ShareTextureType type)
	{
		string text = string.Format(Singleton<InterfaceManager>.Instance.GetLocalizedString(localizationID), argument);
		Yodo1Manager.Instance.Share(text, GetShareTexture(type));
	}
}
