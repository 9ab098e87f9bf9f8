/*
 * Lets UI events pass a string to the analytics manager, and does nothing when no manager exists.
 */
using UnityEngine;

public class SendFlurryEvent : MonoBehaviour 
{
    public void SetStringEvent(string strEvent)
    {
        if (AnalyticsManager.Instance)
        {
            AnalyticsManager.Instance.pSetEventStr(strEvent);
        }
    }
}
