/*
 * Loads and shows banner, interstitial and rewarded video ads through the Google Mobile Ads
 * plugin, as a single scene-wide instance. Start calls InitAdmob, which must run before any Show,
 * Hide or reward call because it assigns bannerView and RewardAd. Reward buttons call
 * ShowRewardAd(code), which stores the code in adCode. When the reward callback fires, it reads
 * adCode and only sets a pending flag. Update then applies that flag through GameManager on a
 * later frame.
 */
using GoogleMobileAds;
using System;
using UnityEngine;
using UnityEngine.UI;
using GoogleMobileAds.Api;
using GoogleMobileAds.Common;

public class AdmobService : MonoBehaviour, GoogleMobileAds.Common.IRewardBasedVideoAdClient
{
    /// <summary>
    /// The first component to run Awake claims this; any later one removes itself.
    /// </summary>
    public static AdmobService instance;
    public bool debugMode = false;
    [SerializeField] private string appId;
    [SerializeField] private string RewardAdId;
    [SerializeField] private string doubleCoinsAd;
    [SerializeField] private string bannerAdId;
    [SerializeField] private float interRepeatTime;
    [SerializeField] private string interstitialAdId;
    private BannerView bannerView;
    /// <summary>
    /// Pending double-coins reward: set by the reward callback, then cleared and applied in Update.
    /// </summary>
    private bool DoubledCoins = false;
    private RewardBasedVideoAd RewardAd;
    private RewardBasedVideoAd DoubleCoinsRewardAd;
    private InterstitialAd InterstitialAd;
    
    /// <summary>
    /// Inverted flag: false means a keep-playing reward is waiting. Update resets it to true once
    /// GameManager.KeepPlaying has run.
    /// </summary>
    private bool keepPlayingReward = true;
    public event EventHandler<EventArgs> OnAdLoaded;
    public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;
    public event EventHandler<EventArgs> OnAdOpening;
    public event EventHandler<EventArgs> OnAdStarted;
    public event EventHandler<Reward> OnAdRewarded;
    public event EventHandler<EventArgs> OnAdClosed;
    public event EventHandler<EventArgs> OnAdLeavingApplication;
    private GameManager gm;
    /// <summary>
    /// Chooses which reward the callback grants: 1 is keep playing, 2 is double coins, and any
    /// other value grants nothing.
    /// </summary>
    public int adCode;

    private void Awake()
    {
        if (instance == null)
        {
            instance = this;
        }
        else
        {
            Debug.Log("Found another admobservice on :"+gameObject.name);
            // Destroy(this) removes only this component, so the GameObject and its other
            // components stay.
            Destroy(this);
        }
    }
    
     void Start()
     {            
        gm = GameManager.instance;
        InitAdmob();
     }

     void OnDestroy()
     {
         // Detaches from the shared RewardBasedVideoAd.Instance, so a destroyed component no
         // longer gets reward callbacks.
         RewardBasedVideoAd.Instance.OnAdRewarded -= HandleRewardBasedVideoRewarded;
     }

     

     void Update()
     {
         // Handles at most one pending reward per frame. If both flags are set in the same frame,
         // keep playing runs first and double coins runs on the next frame.
         if (keepPlayingReward == false)
         {
             keepPlayingReward = true;
             gm.KeepPlaying();
         }
         else if (DoubledCoins)
         {
             DoubledCoins = false;
             gm.DoubleCoins();
             // Hides the double-coins button so the same run cannot be doubled a second time.
             LoseScreenScript.instance.doubleCoinsBtnGo.SetActive(false);
             //load the next ad
             GetRewardAd();
         }
     }

     public void InitAdmob()
     {
         // With debugMode on, the serialized appId is overwritten by a fixed id at runtime, so the
         // inspector value is lost for this session.
         appId = debugMode ? "ca-app-pub-0000000000000000~0000000000" : appId; 
         MobileAds.Initialize(appId);
         RequestInterstitial();
         RewardAd = RewardBasedVideoAd.Instance; 
         DoubleCoinsRewardAd = RewardBasedVideoAd.Instance;
         // The banner must exist before RequestBanner, which attaches its handlers and loads it.
         bannerView = new BannerView(bannerAdId, AdSize.Banner, AdPosition.Bottom);    


         // Both fields hold RewardBasedVideoAd.Instance, so the handler is added once. The reward
         // granted depends on adCode, not on which field was shown.
         RewardAd.OnAdRewarded += HandleRewardBasedVideoRewarded;
         
         GetRewardAd();
         
         RequestBanner();
         // The banner loads while hidden and stays off screen until ShowBanner is called.
         bannerView.Hide();

     }

     
     public void HideBanner()
     {
         bannerView.Hide();
     }

     public void ShowBanner()
     {
         bannerView.Show();
     }

     public void DestroyBanner()
     {
         
         bannerView.Destroy();
     }
     public void RequestBanner()
     {

       
        bannerView.OnAdLoaded += this.HandleOnAdLoaded;
        bannerView.OnAdFailedToLoad += this.HandleOnAdFailedToLoad;
        bannerView.OnAdOpening += this.HandleOnAdOpened;
        bannerView.OnAdClosed += this.HandleOnAdClosed;
        // Create an empty ad request.
        AdRequest request = new AdRequest.Builder().Build();
        // Load the banner with the request.
        bannerView.LoadAd(request);

    }

    public void HandleOnAdLoaded(object sender, EventArgs args)
    {
        print("HandleAdLoaded event received");

    }

    public void HandleOnAdFailedToLoad(object sender, AdFailedToLoadEventArgs args)
    {
        print("HandleFailedToReceiveAd event received with message: " + args.Message);
    }

    public void HandleOnAdOpened(object sender, EventArgs args)
    {
        print("HandleAdOpened event received");
    }

    public void HandleOnAdClosed(object sender, EventArgs args)
    {
        print("HandleAdClosed event received");
    }

    public void HandleOnAdLeftApplication(object sender, EventArgs args)
    {
        print("HandleAdLeftApplication event received");
    }

    
    //Inter
    private void RequestInterstitial()
    {
        // Initialize an InterstitialAd.
        InterstitialAd = new InterstitialAd(interstitialAdId);

        
        // Create an empty ad request.
        AdRequest request = new AdRequest.Builder().Build();


        // Load the interstitial with the request.
        InterstitialAd.LoadAd(request);
    }

    public void ShowInterstitialAd()
    {
        if (InterstitialAd.IsLoaded())
        {
            InterstitialAd.Show();
            //pre load ad for watching later
            RequestInterstitial();
            // Logged only when an interstitial was actually shown.
            AnalyticsManager.LogEventString("watch_ad","Interstitial_ad","retry_screen");
            
        }
        else
        {
            //just load the ad, in place of the one still loading
            InterstitialAd.Destroy();
            RequestInterstitial();
        }
    }
    
    public void GetRewardAd()
    {
        // Like appId, the field itself is replaced when debugMode is on.
        RewardAdId = debugMode ? "ca-app-pub-0000000000000000/0000000000" : RewardAdId;
        AdRequest request = new AdRequest.Builder().Build();

        RewardAd.LoadAd(request, RewardAdId);

    }
    
    public void ShowRewardAd()
    {
        if (RewardAd.IsLoaded())
        {
            RewardAd.Show();
            // Invoke looks the method up by its string name, so renaming GetRewardAd would
            // silently stop the reload. The one-second delay starts the next load after Show.
            Invoke("GetRewardAd",1f);
        }
        else
        {
            // Nothing is shown this time: the press only starts a load, so a later press can show
            // the ad.
            GetRewardAd();
        }
    }
    
    /// <summary>
    /// For the keep-playing (1) and double-coins (2) buttons: sets adCode, then shows the ad.
    /// </summary>
    public void ShowRewardAd(int code)
    {
        // adCode stays set after the ad closes, so the parameterless ShowRewardAd reuses the last
        // code.
        adCode = code;
        ShowRewardAd();
    }

    //Event for getting Rewarded , and giving reward
    public void HandleRewardBasedVideoRewarded(object sender, Reward args)
    {
        // Tracing a double-coins press: ShowRewardAd(2), then this handler sets DoubledCoins, then
        // Update calls gm.DoubleCoins, hides the button and requests the next ad.
        UiManager.instance.DebugMsg(adCode.ToString());

        if (adCode == 1)
        {
            AnalyticsManager.LogEventString("watch_ad","rewarded_ad","continue");
            keepPlayingReward = false;
        }

        else if (adCode == 2)
        {
            AnalyticsManager.LogEventString("watch_ad","rewarded_ad","doublecoins");
            DoubledCoins = true;
        }
        
    }

    public void HandleRewardBasedVideoLeftApplication(object sender, EventArgs args)
    {
        UiManager.instance.DebugMsg("HandleRewardBasedVideoLeftApplication");
        print("HandleRewardBasedVideoLeftApplication event received");
    }

    public void CreateRewardBasedVideoAd()
    {
    }

    public void LoadAd(AdRequest request, string adUnitId)
    {
    }

    public bool IsLoaded()
    {
        return false;
    }

    public string MediationAdapterClassName()
    {
        return null;
    }

    public void ShowRewardBasedVideoAd()
    {
    }
}
