// Stand-in for the Google Mobile Ads plugin: MobileAds.Initialize, which only records the app id.
namespace GoogleMobileAds.Api
{
    public static class MobileAds
    {
        public static string AppId { get; private set; }

        public static void Initialize(string appId)
        {
            AppId = appId;
            UnityEngine.Debug.Log("[ads] initialize " + appId);
        }
    }
}
