/*
 * Shows the end-of-run score screen. PrepareToEnter saves the score for the hero just played,
 * fills the score texts and spawns a pooled dummy copy of that hero under playerPosition. Enter
 * waits until end of frame to reset the model's pose and layer, trigger its animation and play
 * particles. After exit the dummy goes back to the pool. The buttons log analytics events, then
 * share, continue to the game-over actions screen or open leaderboards.
 */
using UnityEngine;
using System.Linq;
using MoreLinq;
using GameAnalyticsSDK;
using UnityEngine.UI;


public class HighscoreInterfaceScreen : InterfaceScreen
{

	[SerializeField]
	[Header ("References")]
	private LootyText scoreText;

	[SerializeField]
	private LootyText lootyScoreText;

	[SerializeField]
	private LootyText lootyScoreLabel;

	[SerializeField]
	private LootyText lootyScoreTip;

	[SerializeField]
	private Transform playerPosition;

	[SerializeField]
	private ParticleSystem particles;

	[SerializeField]
	private CanvasGroup leaderboardGroup;

	/// <summary>
	/// The dummy hero spawned for this showing. It is cleared after exit so it is not returned to
	/// the pool twice.
	/// </summary>
	private Player lastPlayer;

    private void Start() {
		// Clears any children left under the model anchor before the first showing.
		MitabexHelper.DestroyChildren(playerPosition);
	}

	public override void PrepareToEnter (InterfaceScreen previousScreen)
	{
		// In the editor only the anchor's layer is set, and no save or spawn happens.
		if (!Application.isPlaying)
		{
			playerPosition.SetLayerRecursively (UnityEngine.LayerMask.NameToLayer ("UI"));
			return;
		}
		
		var player = PlayerManager.Instance.PreviousPlayerPrefab;
		var score = PlayerManager.Instance.GetTotalScoreForAllTypes ();

		// Saved before reading the looty score, so the score shown includes this run.
		SaveManager.Instance.SaveHighscore (player, score);
		var lootyScore = SaveManager.Instance.GetLootyScore();

		scoreText.UnlocalizedTitle = string.Empty + score;
		lootyScoreText.UnlocalizedTitle = string.Empty + lootyScore;
		lootyScoreLabel.ReplaceNumber100 = InterfaceManager.Instance.GetLocalizedString("looty_score");
		lootyScoreTip.LocalizationID = "looty_score_tip" + Random.Range(1, 2);

		// Returns any earlier model to the pool first, so only one hero stands at the anchor.
		playerPosition.GetComponentsInChildren<PoolableObject> ().ForEach ((x) => {
			x.BecomePoolableAndDisableComponents ();
		});
		lastPlayer = ResourcesManager.InstantiatePoolable<Player> (player, playerPosition, true, true, true, "UI");
        lastPlayer.isDummy = true;
		InterfaceSoundsList.Instance.newHeroHighscore.Play();
	}

	public override void Enter()
	{
		base.Enter();

		CoAnimator.CallbackAtEndOfFrame(() => {
			particles.Play ();
			// The art container is matched by name with case and spaces ignored, so "Art
			// Container" also matches. Its transform is reset to identity.
			var artContainer = lastPlayer.transform.GetChildren ().Where (x => x.name.ToLower ().Replace (" ", string.Empty) == "artcontainer").FirstOrDefault ();
			if (artContainer != null) {
				artContainer.localPosition = Vector3.zero;
				artContainer.localRotation = Quaternion.identity;
				artContainer.localScale = Vector3.one;
			}
			lastPlayer.transform.localRotation = Quaternion.identity;
			lastPlayer.SetLayerRecursively (UnityEngine.LayerMask.NameToLayer ("UI"));
			lastPlayer.GetComponent<Animator>().SetTrigger("pool");
			leaderboardGroup.SetVisibleAndInteractable(Yodo1Manager.Instance.LeaderboardSupport, MitabexHelper.LayoutElementAction.IgnoreLayoutOnInvisible);
		});
	}

	protected override void AfterExitTransitionCompleted()
	{
		// In the editor, the anchor is moved to the Inactive Room layer and every child is pooled.
		if (!Application.isPlaying)
		{
			playerPosition.SetLayerRecursively (UnityEngine.LayerMask.NameToLayer ("Inactive Room"));
			playerPosition.GetComponentsInChildren<PoolableObject> ().ForEach ((x) => {
				x.BecomePoolableAndDisableComponents ();
			});
			return;
		}

		// Pools the dummy and drops the reference, so a later exit with no new showing does
		// nothing.
		if (lastPlayer)
		{
			lastPlayer.BecomePoolableAndDisableComponents ();
			lastPlayer = null;
		}
	}

	public void ShareButtonClicked()
	{
		GameAnalytics.NewDesignEvent ("ButtonClicked:HighscoreScreen:Share");
		InterfaceManager.Instance.OpenShareDeathOverlay();
	}

	public void ContinueButtonClicked()
	{
		GameAnalytics.NewDesignEvent ("ButtonClicked:HighscoreScreen:Continue");
		InterfaceManager.Instance.TransitionToScreenType(InterfaceScreenType.GameOverActions);
	}

	public void LeaderboardButtonClicked()
	{
		GameAnalytics.NewDesignEvent ("ButtonClicked:HighscoreScreen:Leaderboards");
		CollusionManager.Instance.ShowLeaderboards(PlayerManager.Instance.PreviousPlayerPrefab);
	}


	/// <summary>
	/// Escape behaves the same as the continue button.
	/// </summary>
	public override void HandleEscape ()
	{
		ContinueButtonClicked();
	}
	

}
