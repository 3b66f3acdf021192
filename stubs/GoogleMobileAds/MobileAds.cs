// Stand-in for the Google Mobile Ads plugin: MobileAds.Initialize, which only logs the app id.
namespace GoogleMobileAds.Api
{
    public static class MobileAds
    {
        public static void Initialize(string appId)
        {
            UnityEngine.Debug.Log("[ads] initialize " + appId);
        }
    }
}
