/*
 * Stages a picture of a newly unlocked hero for sharing. TakeSnapshot switches the room on and
 * swaps in a pooled copy of the given hero prefab as a dummy. It sets the name label and points
 * the camera from a randomly chosen position at lookatObject. After 0.2 seconds it captures the
 * Unlock texture, then switches the room off one second later. Share uses the hero kept from the
 * latest TakeSnapshot to fill in the localized name, so it needs a snapshot to have been taken
 * first.
 */
using UnityEngine;

public class HeroShareRoom : MonoBehaviour {

    [SerializeField]
    Transform[] cameraPositions;
    [SerializeField]
    Transform lookatObject;
    [SerializeField]
    Camera Camera;
    [SerializeField]
    Transform heroContainer;
    [SerializeField]
    RectTransform captureRect;
    [SerializeField]
    LootyText heroName;

    /// <summary>
    /// The hero instance from the last TakeSnapshot, kept so that Share can read its name and the
    /// next snapshot can release it.
    /// </summary>
    Player hero;

    private void Start() {
        transform.rotation = Quaternion.identity;
        MitabexHelper.DestroyChildren(heroContainer);
        gameObject.SetActive(false);
    }

    public void TakeSnapshot(Player heroPrefab) {
        if (TutorialManager.IsTutorialInProgress) {
            return; // no prompting for shares during tutorial
        }

        gameObject.SetActive(true);
        // The previous instance is released before a new one is created, so repeated snapshots do
        // not stack heroes in the container.
        if (hero != null) {
            hero.BecomePoolableAndDisableComponents();
        }
        hero = ResourcesManager.InstantiatePoolable(heroPrefab, heroContainer, true, true, true);
        // The hero's local rotation is reset after a 0.1 second delay, which comes before the 0.2
        // second capture.
        CoAnimator.Callback(() => {
            hero.transform.localRotation = Quaternion.identity;
        }, 0.1f);
        hero.isDummy = true;
        this.heroName.LocalizationID = hero.localizationID;

        var newCamAngle = MitabexHelper.Random(cameraPositions);

        Debug.Log("Snapshotting new hero at angle: " + newCamAngle);
        Camera.transform.position = newCamAngle.position;
        Camera.transform.LookAt(lookatObject);

        CoAnimator.CallbackNamed("hero unlock capture", () => {
            CollusionManager.Instance.TakeSnapshotForSharing(Camera, ShareTextureType.Unlock);
            CoAnimator.Callback(() => {
                gameObject.SetActive(false);
            }, 1f);
        }, 0.2f);
    }

    public void Share() {
        if(TutorialManager.IsTutorialInProgress) {
            return;
        }
        CollusionManager.Instance.OpenShareDialogWithTextAndShareTexture("share_hero", InterfaceManager.Instance.GetLocalizedString(hero.localizationID), ShareTextureType.Unlock);
    }
}
