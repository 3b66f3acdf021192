// Stand-in for the Google Mobile Ads plugin: an interstitial that is loaded once requested and
// unloaded by showing it.
namespace GoogleMobileAds.Api
{
    public class InterstitialAd
    {
        public string AdUnitId { get; private set; }
        public bool Loaded { get; private set; }
        public int ShownCount { get; private set; }

        public InterstitialAd(string adUnitId)
        {
            AdUnitId = adUnitId;
        }

        public void LoadAd(AdRequest request)
        {
            // Loaded at once and never fails, with no request sent; the real plugin loads
            // asynchronously, so IsLoaded stays false until the network load finishes.
            Loaded = true;
            UnityEngine.Debug.Log("[ads] interstitial loaded " + AdUnitId);
        }

        public bool IsLoaded()
        {
            return Loaded;
        }

        public void Show()
        {
            if (!Loaded)
            {
                UnityEngine.Debug.Log("[ads] interstitial not loaded " + AdUnitId);
                return;
            }
            Loaded = false;
            ShownCount++;
            UnityEngine.Debug.Log("[ads] interstitial shown " + AdUnitId);
        }

        public void Destroy()
        {
            Loaded = false;
            UnityEngine.Debug.Log("[ads] interstitial destroyed " + AdUnitId);
        }
    }
}
