// Stand-ins for the ad and analytics services: no ads and no analytics here; each writes what it
// is asked through Debug.Log.
using UnityEngine;

public class AdsManager : MonoBehaviour
{
	public static AdsManager Instance { get; private set; }

	private void Awake() { Instance = this; }
	private void OnDestroy() { if (Instance == this) Instance = null; }

	public void Show(string placement) { Debug.Log("Ads: show " + placement); }
	public void PauseIntervalAd() { Debug.Log("Ads: pause interval ad"); }
	public void StartIntervalAd() { Debug.Log("Ads: start interval ad"); }
	public void SetGameSceneFlag(bool isGameScene) { Debug.Log("Ads: game scene " + isGameScene); }
}

public class dRHlUAXwE3629rfC6018D414NptVFz : MonoBehaviour
{
	public static dRHlUAXwE3629rfC6018D414NptVFz Instance { get; private set; }

	private void Awake() { Instance = this; }

	public void Show(string placement) { Debug.Log("Ads: show " + placement); }
}

public class AnalyticsManager : MonoBehaviour
{
	public static AnalyticsManager Instance { get; private set; }

	private void Awake() { Instance = this; }

	public void pSetEventStr(string eventName) { Debug.Log("Analytics: " + eventName); }
	public void pSetEventKeyVal(string key, string value) { Debug.Log("Analytics: " + key + " = " + value); }
}

public class FirebaseManager : MonoBehaviour
{
	public static FirebaseManager Instance { get; private set; }

	private void Awake() { Instance = this; }

	public void pSetEventKeyVal(string key, string value) { Debug.Log("Firebase: " + key + " = " + value); }
}
