/*
 * Coroutine that waits real seconds, ignoring Time.timeScale, by checking once per frame.
 */
using System.Collections;
using UnityEngine;

public static class CoroutineUtil
{
    public static IEnumerator WaitForUnscaledSeconds(float seconds)
    {
        float start = Time.realtimeSinceStartup;
        // Zero or negative seconds finish without yielding.
        while (Time.realtimeSinceStartup < start + seconds)
            yield return null;
    }
}
