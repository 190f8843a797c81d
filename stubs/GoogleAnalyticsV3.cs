// Stand-in for the analytics plugin: each hit is logged instead of sent.
using UnityEngine;

public class GoogleAnalyticsV3 : MonoBehaviour
{
    public void LogScreen(string title)
    {
        Debug.Log("Analytics screen " + title);
    }

    public void LogEvent(string eventCategory, string eventAction)
    {
        LogEvent(eventCategory, eventAction, string.Empty, 0);
    }

    public void LogEvent(string eventCategory, string eventAction, string eventLabel)
    {
        LogEvent(eventCategory, eventAction, eventLabel, 0);
    }

    public void LogEvent(string eventCategory, string eventAction, string eventLabel, long value)
    {
        Debug.Log("Analytics event " + eventCategory + "/" + eventAction + "/" + eventLabel + "/" + value);
    }
}
