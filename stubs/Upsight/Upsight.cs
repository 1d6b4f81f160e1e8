// Stand-in for the Upsight ads/analytics service (not rebuilt, not on this machine): each call is recorded in
// Upsight.Calls and does nothing else; there is no network.
using System.Collections.Generic;

public static class Upsight
{
    // Each call as "method(arg, ...)", oldest first.
    public static readonly List<string> Calls = new List<string>();

    public static void init(string androidAppToken, string androidAppSecret)
    {
        Calls.Add("init(" + androidAppToken + ", " + androidAppSecret + ")");
    }

    public static void requestAppOpen()
    {
        Calls.Add("requestAppOpen()");
    }

    public static void sendContentRequest(string placementID)
    {
        Calls.Add("sendContentRequest(" + placementID + ")");
    }
}
