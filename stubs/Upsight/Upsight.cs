// Stand-in for the Upsight ads/analytics service (not rebuilt, not on this machine): each call does nothing;
// there is no network.
public static class Upsight
{
    public static void init(string androidAppToken, string androidAppSecret)
    {
    }

    public static void requestAppOpen()
    {
    }

    public static void sendContentRequest(string placementID)
    {
    }
}
