// Stand-in for the Google Mobile Ads plugin: the one shared rewarded video ad; showing a loaded ad
// raises OnAdRewarded and unloads it until the next LoadAd.
using System;

namespace GoogleMobileAds.Api
{
    public class RewardBasedVideoAd
    {
        private static readonly RewardBasedVideoAd instance = new RewardBasedVideoAd();

        public static RewardBasedVideoAd Instance
        {
            get { return instance; }
        }

        public event EventHandler<Reward> OnAdRewarded;

        public string AdUnitId { get; private set; }
        public bool Loaded { get; private set; }
        public int ShownCount { get; private set; }

        private RewardBasedVideoAd()
        {
        }

        public void LoadAd(AdRequest request, string adUnitId)
        {
            AdUnitId = adUnitId;
            Loaded = true;
            UnityEngine.Debug.Log("[ads] rewarded video loaded " + adUnitId);
        }

        public bool IsLoaded()
        {
            return Loaded;
        }

        public void Show()
        {
            if (!Loaded)
            {
                UnityEngine.Debug.Log("[ads] rewarded video not loaded " + AdUnitId);
                return;
            }
            Loaded = false;
            ShownCount++;
            UnityEngine.Debug.Log("[ads] rewarded video shown " + AdUnitId);
            // OnAdRewarded is raised straight after Show; the real ad rewards only after the user
            // has watched the video.
            if (OnAdRewarded != null)
            {
                OnAdRewarded(this, new Reward());
            }
        }
    }
}
