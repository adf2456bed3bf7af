// Stand-in for the analytics client: it has no network here, so each hit is written as a line.
using UnityEngine;

public class Analytics
{
    public static Analytics gua = new Analytics();

    public void sendEventHit(string eventCategory, string eventAction, string eventLabel, int eventValue)
    {
        Debug.Log("Analytics event: " + eventCategory + " / " + eventAction + " / " + eventLabel + " / " + eventValue);
    }
}
