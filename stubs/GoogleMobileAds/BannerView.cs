// Stand-in for the Google Mobile Ads plugin: a banner that loads at once when requested and keeps
// its shown/loaded/destroyed state readable.
using System;

namespace GoogleMobileAds.Api
{
    public class BannerView
    {
        public event EventHandler<EventArgs> OnAdLoaded;
        public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;
        public event EventHandler<EventArgs> OnAdOpening;
        public event EventHandler<EventArgs> OnAdClosed;

        public string AdUnitId { get; private set; }
        public bool IsLoaded { get; private set; }
        public bool IsShown { get; private set; }
        public bool IsDestroyed { get; private set; }

        public BannerView(string adUnitId, AdSize adSize, AdPosition position)
        {
            AdUnitId = adUnitId;
            UnityEngine.Debug.Log("[ads] banner created " + adUnitId + " at " + position);
        }

        /// <summary>
        /// LoadAd marks the banner loaded and raises OnAdLoaded at once, and OnAdFailedToLoad is
        /// never raised; the real plugin loads over the network and reports success or failure
        /// later.
        /// </summary>
        public void LoadAd(AdRequest request)
        {
            IsLoaded = true;
            UnityEngine.Debug.Log("[ads] banner loaded " + AdUnitId);
            if (OnAdLoaded != null)
            {
                OnAdLoaded(this, EventArgs.Empty);
            }
        }

        public void Show()
        {
            IsShown = true;
            UnityEngine.Debug.Log("[ads] banner shown " + AdUnitId);
        }

        public void Hide()
        {
            IsShown = false;
            UnityEngine.Debug.Log("[ads] banner hidden " + AdUnitId);
        }

        public void Destroy()
        {
            IsShown = false;
            IsDestroyed = true;
            UnityEngine.Debug.Log("[ads] banner destroyed " + AdUnitId);
        }
    }
}
