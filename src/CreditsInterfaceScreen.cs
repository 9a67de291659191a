/*
 * Runs the credits screen, whose buttons open a team member's Twitter profile, a privacy tip or an
 * outside page, and whose close button and escape key both return to the options screen. A
 * button-to-handle table is filled in Start, and OpenTwitterProfile looks buttons up in it.
 */
using UnityEngine;
using MoreLinq;
using System.Collections.Generic;

public class CreditsInterfaceScreen:InterfaceScreen {


	[SerializeField]
	[Header("Buttons")]
	private LootyButton bramevanTwitter;

	[SerializeField]
	private LootyButton dradavexTwitter;

	[SerializeField]
	private LootyButton telsalorTwitter;

	[SerializeField]
	private LootyButton ixmelioTwitter;

	[SerializeField]
	private LootyButton tacoTwitter;

	/// <summary>
	/// Filled in Start. Because the indexer is used for lookup, clicking a button that was never
	/// added throws KeyNotFoundException. Add throws if two fields reference the same button or a
	/// field is null.
	/// </summary>
	private Dictionary<LootyButton,string> profiles = new Dictionary<LootyButton, string>();

	private static bool useDeepLink = true;

	private void Start()	{
		profiles.Add(bramevanTwitter, "team_member_a");
		profiles.Add(dradavexTwitter, "team_member_b");
		profiles.Add(telsalorTwitter, "team_member_c");
		profiles.Add(ixmelioTwitter, "team_member_d");
		profiles.Add(tacoTwitter, "team_member_e");
	}

	/// <summary>
	/// Builds the address from the handle stored for this button. Call it only after Start has
	/// filled the table.
	/// </summary>
	public void OpenTwitterProfile(LootyButton button) {
		if (useDeepLink) {
			Application.OpenURL("twitter://user?screen_name=" + profiles[button]);
		}
		else {
			Application.OpenURL("https://twitter.com/" + profiles[button]);
		}
	}

	public void CloseButtonClicked() {
		InterfaceManager.Instance.TransitionToScreenType(InterfaceScreenType.Options);
	}

	public void ShowPrivtcyPallcy() {
		InterfaceManager.Instance.TransitionToTip("privacy_button", "privacy_content");
	}

	public void Yodo1ButtonClicked() {
		Application.OpenURL("http://www.publisher.example");
	}

	/// <summary>
	/// Escape behaves the same as the close button.
	/// </summary>
	public override void HandleEscape ()
	{
		CloseButtonClicked();
	}
}
