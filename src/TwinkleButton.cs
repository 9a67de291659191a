/*
 * Blinks an Image between its original color and twinkleColor in a coroutine, holding each color
 * for about duration seconds of scaled time. StartTwinkle restarts the coroutine; StopTwinkle ends
 * it and restores the original color.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(LootyButton))]
public class TwinkleButton : MonoBehaviour {

    [SerializeField]
    private Image target;
    [SerializeField]
    private Color twinkleColor = Color.white;
    [SerializeField]
    private float duration = 0.5f;

    private Color originalColor;

    private IEnumerator currentCoroutine;

    private void Awake() {
        if (target != null)
            originalColor = target.color;
    }

    public void StartTwinkle() {
        // Stopping first keeps a single twinkle coroutine running per button.
        StopTwinkle();

        currentCoroutine = Twinkle();
        StartCoroutine(currentCoroutine);
    }

    public void StopTwinkle() {
        if(currentCoroutine != null)
            StopCoroutine(currentCoroutine);
        if(target != null)
            target.color = originalColor;
    }

    private IEnumerator Twinkle() {
        if (target == null) {
            // When no Image is assigned, the first child's Image is used, and its color at that
            // moment becomes the original color.
            target = transform.GetChild(0).GetComponent<Image>();
            originalColor = target.color;
        }
        if (target == null)
            yield break;
        float timer = 0;
        bool dir = true;
        // The timer counts up while showing the original color and down while showing
        // twinkleColor. With duration 0.5, each color shows for about 0.5 s.
        while (true) {
            if (dir) {
                target.color = originalColor;
                timer += Time.deltaTime;
                if(timer > duration) {
                    timer = duration;
                    dir = false;   
                }
            } else {
                target.color = twinkleColor;
                timer -= Time.deltaTime;
                if(timer < 0) {
                    timer = 0;
                    dir = true;
                }
            }
            yield return null;
        }
    }
}
