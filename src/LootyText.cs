using TMPro;
using UnityEngine;

/// <summary>
/// A text that shows the localized string of its LocalizationID in the current language, or its
/// UnlocalizedTitle as given when it has no id, between Prefix and Suffix. ReplaceNumber100 goes
/// where the localized string has its placeholder, the number 100. The font follows the current language
/// unless OverrideFontAsset is set.
/// </summary>
public class LootyText : MonoBehaviour
{
	[SerializeField]
	private string localizationID;
	[SerializeField]
	private string unlocalizedTitle;
	[SerializeField]
	private string prefix;
	[SerializeField]
	private string suffix;

	private string replaceNumber100;
	private TMP_FontAsset overrideFontAsset;
	private TextMeshProUGUI textMesh;

	/// <summary>
	/// The text component on this object, added when it has none.
	/// </summary>
	public TextMeshProUGUI TextMesh
	{
		get
		{
			if (textMesh == null)
			{
				textMesh = GetComponent<TextMeshProUGUI>();
			}
			if (textMesh == null)
			{
				textMesh = gameObject.AddComponent<TextMeshProUGUI>();
			}
			return textMesh;
		}
	}

	/// <summary>
	/// Setting an empty id shows the UnlocalizedTitle instead.
	/// </summary>
	public string LocalizationID
	{
		get { return localizationID; }
		set
		{
			localizationID = value;
			RefreshText(InterfaceManager.Instance);
		}
	}

	/// <summary>
	/// Shown as given. Setting it clears the LocalizationID, so the title replaces any localized
	/// string shown before.
	/// </summary>
	public string UnlocalizedTitle
	{
		get { return unlocalizedTitle; }
		set
		{
			unlocalizedTitle = value;
			localizationID = string.Empty;
			RefreshText(InterfaceManager.Instance);
		}
	}

	public string ReplaceNumber100
	{
		set
		{
			replaceNumber100 = value;
			RefreshText(InterfaceManager.Instance);
		}
	}

	public string Prefix
	{
		get { return prefix; }
		set
		{
			prefix = value;
			RefreshText(InterfaceManager.Instance);
		}
	}

	public string Suffix
	{
		get { return suffix; }
		set
		{
			suffix = value;
			RefreshText(InterfaceManager.Instance);
		}
	}

	public TMP_FontAsset OverrideFontAsset
	{
		set
		{
			overrideFontAsset = value;
			RefreshFont(InterfaceManager.Instance);
		}
	}

	private void OnEnable()
	{
		InterfaceManager interfaceManager = InterfaceManager.Instance;
		if (interfaceManager != null)
		{
			interfaceManager.onLanguageChange += LanguageChanged;
		}
		// The language may have changed while this was disabled.
		FollowLanguage(InterfaceManager.Instance);
	}

	private void OnDisable()
	{
		InterfaceManager interfaceManager = InterfaceManager.Instance;
		if (interfaceManager != null)
		{
			interfaceManager.onLanguageChange -= LanguageChanged;
		}
	}

	private void LanguageChanged(SystemLanguage language)
	{
		FollowLanguage(InterfaceManager.Instance);
	}

	/// <summary>
	/// The font always follows the language, the text only when it is a localized string. A text
	/// without an id keeps what it shows, which may have been written straight to TextMesh
	/// (LootyButton does so).
	/// </summary>
	private void FollowLanguage(InterfaceManager interfaceManager)
	{
		if (!string.IsNullOrEmpty(localizationID))
		{
			RefreshText(interfaceManager);
		}
		RefreshFont(interfaceManager);
	}

	/// <summary>
	/// Until the InterfaceManager has loaded its languages nothing can be localized; loading ends
	/// with onLanguageChange, which refreshes every enabled text.
	/// </summary>
	private static bool LanguagesLoaded(InterfaceManager interfaceManager)
	{
		return interfaceManager != null && interfaceManager.SupportedLanguages != null;
	}

	private void RefreshText(InterfaceManager interfaceManager)
	{
		if (string.IsNullOrEmpty(localizationID))
		{
			TextMesh.text = prefix + unlocalizedTitle + suffix;
		}
		else if (LanguagesLoaded(interfaceManager))
		{
			TextMesh.text = prefix + interfaceManager.GetLocalizedString(localizationID).Replace("100", replaceNumber100 ?? "100") + suffix;
		}
	}

	private void RefreshFont(InterfaceManager interfaceManager)
	{
		if (LanguagesLoaded(interfaceManager))
		{
			TextMesh.font = overrideFontAsset != null ? overrideFontAsset : interfaceManager.GetCurrentLanguageFont();
		}
	}
}
