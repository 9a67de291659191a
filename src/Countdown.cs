/*
 * Shows a countdown text that follows a given transform and ticks once a second against
 * UnbiasedTime until an end time. It then shows "00:00", optionally hides the text, and calls
 * OnTimeout. Init parents and positions it, and StartCountdown sets the end time and starts the
 * loop.
 */
using System;
using System.Collections;
using UnityEngine;

[RequireComponent(typeof(FollowGameObject))]
public class Countdown : MonoBehaviour {

    [SerializeField]
    private LootyText text;
    [SerializeField]
    private bool emptyOnTimeout;
    [SerializeField]
    private Canvas canvas;
    [SerializeField]
    private float position = 1f;

    public Action OnTimeout;

    private DateTime endTime;

    public void Init(Transform trans) {
        transform.parent = trans;
        GetComponent<FollowGameObject>().target = trans;
        canvas.transform.position = new Vector3(0f, position, 0f);
    }

	public void StartCountdown(DateTime endTime) {
        text.gameObject.SetActive(true);
        this.endTime = endTime;

        // StartCoroutine cannot run on an inactive object, so in that case the end time is stored
        // but no counting starts.
        if (gameObject.activeInHierarchy) {
            StartCoroutine(Counter());
        }
    }
    IEnumerator Counter() {
        while (UnbiasedTime.Instance.Now().CompareTo(endTime) < 0) {
            TimeSpan timeLeft = endTime.Subtract(UnbiasedTime.Instance.Now());
            string countdown = string.Empty;

            // Hours appear only while at least one remains. TimeSpan.Hours is the hour component,
            // so whole days are dropped. 1h 5m 3s shows "01:05:03", while 5m 3s shows "05:03".
            if (timeLeft.Hours > 0 ) {
                if (timeLeft.Hours >= 10) {
                    countdown = timeLeft.Hours + ":";
                } else {
                    countdown = "0" + timeLeft.Hours + ":";
                }
            }

            //Minutes
            if (timeLeft.Minutes >= 10) {
                countdown = countdown + timeLeft.Minutes + ":";
            } else {
                countdown = countdown + "0" + timeLeft.Minutes + ":";
            }

            if (timeLeft.Seconds >= 10) {
                countdown = countdown + timeLeft.Seconds;
            } else {
                countdown = countdown + "0" + timeLeft.Seconds;
            }

            text.UnlocalizedTitle = countdown;

            // The text refreshes once per second of scaled time. The loop exits on the first check
            // at or past endTime.
            yield return new WaitForSeconds(1f);
        }
        text.UnlocalizedTitle = "00:00";

        if (emptyOnTimeout) {
            text.gameObject.SetActive(false);
        }

        if (OnTimeout != null) {
            OnTimeout();
        }
    }
}
