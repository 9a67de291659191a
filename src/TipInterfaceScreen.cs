using UnityEngine;

/// <summary>
/// A page of help or notice text, opened from the options and the credits; back returns there.
/// </summary>
public class TipInterfaceScreen : InterfaceScreen
{
	[SerializeField]
	private LootyText title;
	[SerializeField]
	private LootyText content;

	/// <summary>
	/// Both are localization ids, e.g. "help_button" and "help_content".
	/// </summary>
	public void SetTip(string title, string content)
	{
		this.title.LocalizationID = title;
		this.content.LocalizationID = content;
	}

	public override void HandleEscape()
	{
		Singleton<InterfaceManager>.Instance.TransitionBackToPreviousScreen();
	}
}
