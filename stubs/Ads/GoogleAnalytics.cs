// Stand-in for the Google Analytics plugin's GoogleAnalytics: no tracking here; hits are logged.
using UnityEngine;

public static class GoogleAnalytics
{
    static GoogleAnalyticsClient client;

    public static GoogleAnalyticsClient Client
    {
        get
        {
            if (client == null)
                client = new GoogleAnalyticsClient();
            return client;
        }
    }

    public static void StartTracking()
    {
        Debug.Log("GoogleAnalytics: tracking started");
    }
}

public class GoogleAnalyticsClient
{
    public void SendScreenHit(string screenName)
    {
        Debug.Log("GoogleAnalytics: screen hit " + screenName);
    }
}
