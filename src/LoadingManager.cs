using UnityEngine;
using UnityEngine.SceneManagement;

public class LoadingManager : MonoBehaviour
{
    private void Awake()
    {
        // Opens the menu scene (build index 1) once the ad loader reports loaded.
        RandomIDsChunk.AddOnLoadListener(OnAdsLoaded);
    }

    private void OnAdsLoaded(bool check)
    {
        // Prefs are written to file before the scene changes.
        PrefsStorage.WriteAllToFile();
        SceneManager.LoadScene(1);
    }

    private void OnDestroy()
    {
        // Unsubscribes so the static loader cannot call back into this destroyed component.
        RandomIDsChunk.RemoveOnLoadListener(OnAdsLoaded);
    }
}
