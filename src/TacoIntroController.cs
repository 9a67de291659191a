/*
 * Loads the game scene from a loading screen: synchronously when no progress bar is assigned,
 * asynchronously otherwise, while the bar shows load progress scaled by preloadRatio. On destroy
 * it logs frames, elapsed unscaled time and frames per second, and saves the elapsed time to
 * PlayerPrefs as "loadingTime".
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class TacoIntroController : MonoBehaviour
{
    [SerializeField] private ProgressBar progress;

    private AsyncOperation async;
    private float sceneLoadTime;

    [SerializeField] private float preloadRatio = 0.2f;

    private int frameCount;

    private void Start()
    {
        if (progress != null) progress.value = 0;
        sceneLoadTime = Time.unscaledTime;
        if (progress == null)
        {
            // The editor loads build index 1 and a player build loads the scene named "game".
            if (Application.isEditor)
                SceneManager.LoadScene(1);
            else
                SceneManager.LoadScene("game");
        }
        else
        {
            if (Application.isEditor)
                async = SceneManager.LoadSceneAsync(1);
            else
                async = SceneManager.LoadSceneAsync("game");
        }
    }

    private void Update()
    {
        if (progress != null)
        {
            if (async != null)
            {
                // Scales async progress into the first part of the bar; progress 0.5 with ratio
                // 0.2 shows 0.1.
                progress.value = async.progress * preloadRatio;
                // Frames are only counted on the async path, so a synchronous load logs 0 frames.
                frameCount++;
            }
            else
            {
                progress.value = 0;
            }
        }
    }

    private void OnDestroy()
    {
        var time = Time.unscaledTime - sceneLoadTime;
        Debug.LogWarning("[Loading] Scene: " + frameCount + " frames, took " + time.ToString("N2") + " seconds, fps " +
                         frameCount / time);
        PlayerPrefs.SetFloat("loadingTime", time);
    }
}
