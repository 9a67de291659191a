/*
 * Plays touch-control hint animations by mapping each TouchControlHintType to a named trigger on
 * the required Animator. Unlisted values do nothing.
 */
using UnityEngine;

[RequireComponent(typeof(Animator))]
public class TouchHinter : Singleton<TouchHinter> {
    Animator anim;

    // Use this for initialization
    void Start() {
        // anim stays null until Start runs, so AnimateHint relies on Start having run first.
        anim = GetComponent<Animator>();
    }
    public void AnimateHint(TouchControlHintType hintType){
        switch (hintType) {
            case TouchControlHintType.SWIPE_RIGHT:
                anim.SetTrigger("swipe right");
                break;
            case TouchControlHintType.SWIPE_LEFT:
                anim.SetTrigger("swipe left");
                break;
            case TouchControlHintType.TAP:
                anim.SetTrigger("tap");
                break;
            case TouchControlHintType.HOLD:
                anim.SetTrigger("hold power");
                break;
            case TouchControlHintType.HOLD_LEFT:
                anim.SetTrigger("hold power drag left");
                break;
            case TouchControlHintType.HOLD_RIGHT:
                anim.SetTrigger("hold power drag right");
                break;
        }
    }
}
