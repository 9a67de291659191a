/*
 * Stages a snapshot of a hero's death for sharing. At Start the rig is parked at (-200, 0, -100)
 * and switched off. TakeSnapshot moves it to the hero, points the camera from a randomly chosen
 * position at a spot half a unit above the hero, and fills in the score texts. After a random
 * delay of 0 to 0.2 seconds it captures the shared texture. It then parks the rig again and
 * switches it off one second later. Share opens the share dialog with the Death texture and the
 * current total score.
 */
using UnityEngine;

public class HeroDeathCapturer : MonoBehaviour {

    [SerializeField]
    Transform[] cameraPositions;
    [SerializeField]
    Camera Camera;
    [SerializeField]
    LootyText score;
    [SerializeField]
    LootyText highscore;
    [SerializeField]
    CanvasGroup highscoreGroup;

    private void Start() {
        transform.position = new Vector3(-200, 0, -100);
        gameObject.SetActive(false);
    }

    public void TakeSnapshot(Player hero) {
        if (TutorialManager.IsTutorialInProgress) {
            return; // no prompting for shares during tutorial
        }

        gameObject.SetActive(true);
        var newCamAngle = MitabexHelper.Random(cameraPositions);
        Debug.Log("Capturing death at camera angle " + newCamAngle);
        // The rig moves to the hero before the camera is placed and aimed, because the camera
        // positions are read after this move.
        transform.position = hero.transform.position;
        Camera.transform.position = newCamAngle.position;
        Camera.transform.LookAt(hero.transform.position + Vector3.up * 0.5F);
        int totalScore = PlayerManager.Instance.GetTotalScoreForAllTypes();
        this.score.UnlocalizedTitle = "" + totalScore;
        // When the score meets or beats the stored highscore, the highscore group is hidden. For
        // example, a score of 120 against a highscore of 150 shows the group with 150, while a
        // score of 150 or more hides it.
        if (totalScore >= SaveManager.Instance.GetHighscore(hero)) {
            MitabexHelper.SetVisibleAndInteractable(highscoreGroup, false);
        } else {
            MitabexHelper.SetVisibleAndInteractable(highscoreGroup, true);
            highscore.UnlocalizedTitle = "" + SaveManager.Instance.GetHighscore(hero);
        }
        CoAnimator.CallbackNamed("hero death capture", () => {
            CollusionManager.Instance.TakeSnapshotForSharing(Camera, ShareTextureType.Death);
            // After the capture the rig returns to its parked spot, and the camera is placed at
            // the rig's origin.
            transform.position = new Vector3(-200, 0, -100);
            Camera.transform.position = transform.position;
            CoAnimator.Callback(() => {
                gameObject.SetActive(false);
            }, 1f);
        }, UnityEngine.Random.Range(0f, 0.2f));
    }

    public void Share() {
        if (TutorialManager.IsTutorialInProgress) {
            Debug.LogWarning("Tutorial in progress, should not be even trying to share death capturer!");
            return;
        }
        Debug.Log("Sharing hero death snapshot!");
        CollusionManager.Instance.OpenShareDialogWithTextAndShareTexture("share_body", "" + PlayerManager.Instance.GetTotalScoreForAllTypes(), ShareTextureType.Death);
    }
}
