/*
 * Reads an API key on Awake and, when "StartAgeDependentPlugins" fires, passes the current Android
 * activity and key to a native SDK's static initialize call.
 */
using System;
using SDKConfiguration;
using UnityEngine;

public class CuebiqInit : MonoBehaviour
{
	/// <summary>
	/// Static, so all instances share it, and set only after initialize returns without throwing.
	/// </summary>
	private static bool isInited;

	private string apiKey = string.Empty;

	private void Awake()
	{
		string key = SDKInfo.GetKey("NxIddHrUE2909vz61688247FBVsVTyx");
		if (!string.IsNullOrEmpty(key))
		{
			apiKey = key;
		}
		if (!string.IsNullOrEmpty(apiKey))
		{
			// Removing first keeps StartPlugin from being registered twice for this component.
			ARMounted.RemoveEventListener("StartAgeDependentPlugins", StartPlugin);
			ARMounted.AddEventListener("StartAgeDependentPlugins", StartPlugin);
		}
	}

	private void StartPlugin()
	{
		// Exceptions are swallowed and leave isInited false, so a later event retries.
		try
		{
			if (!isInited)
			{
				using (AndroidJavaClass unityPlayerClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
				{
					AndroidJavaObject activity = unityPlayerClass.GetStatic<AndroidJavaObject>("currentActivity");
					using (AndroidJavaClass cuebiqClass = new AndroidJavaClass("com.cuebiq.cuebiqsdk.CuebiqSDK"))
					{
						cuebiqClass.CallStatic("initialize", activity, apiKey);
						isInited = true;
					}
				}
			}
		}
		catch (Exception)
		{
		}
	}
}
