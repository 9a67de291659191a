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
			Refresh();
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
			Refresh();
		}
	}

	public string ReplaceNumber100
	{
		set
		{
			replaceNumber100 = value;
			Refresh();
		}
	}

	public string Prefix
	{
		get { return prefix; }
		set
		{
			prefix = value;
			Refresh();
		}
	}

	public string Suffix
	{
		get { return suffix; }
		set
		{
			suffix = value;
			Refresh();
		}
	}

	public TMP_FontAsset OverrideFontAsset
	{
		set
		{
			overrideFontAsset = value;
			Refresh(false);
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
		Refresh(!string.IsNullOrEmpty(localizationID));
	}

	private void OnDisable()
	{
		InterfaceManager interfaceManager = InterfaceManager.Instance;
		if (interfaceManager != null)
		{
			interfaceManager.onLanguageChange -= LanguageChanged;
		}
	}

	/// <summary>
	/// The font always follows the language, the text only when it is a localized string. A text
	/// without an id keeps what it shows, which may have been written straight to TextMesh
	/// (LootyButton does so).
	/// </summary>
	private void LanguageChanged(SystemLanguage language)
	{
		Refresh(!string.IsNullOrEmpty(localizationID));
	}

	private void Refresh(bool updateText = true)
	{
		InterfaceManager interfaceManager = InterfaceManager.Instance;
		// Until the InterfaceManager has loaded its languages nothing can be localized; loading ends
		// with onLanguageChange, which refreshes every enabled text.
		bool languagesLoaded = interfaceManager != null && interfaceManager.SupportedLanguages != null;
		if (updateText)
		{
			if (string.IsNullOrEmpty(localizationID))
			{
				TextMesh.text = prefix + unlocalizedTitle + suffix;
			}
			else if (languagesLoaded)
			{
				TextMesh.text = prefix + interfaceManager.GetLocalizedString(localizationID).Replace("100", replaceNumber100 ?? "100") + suffix;
			}
		}
		if (languagesLoaded)
		{
			TextMesh.font = overrideFontAsset != null ? overrideFontAsset : interfaceManager.GetCurrentLanguageFont();
		}
	}
}
