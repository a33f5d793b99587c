/*
 * Reads ad unit ids for the current platform from a JSON text resource, preloads an interstitial
 * and shows a bottom banner unless the saved removal flag is set. The single instance is assigned
 * in Start and reached through Instance(). Interstitials run in a cycle: preloading creates a new
 * ad and attaches load, fail and close handlers; the loaded flag decides whether one can be shown;
 * closing an ad starts the next preload. The banner flag records the last requested visibility,
 * and the banner's load callback checks it.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using MiniJSON;

public class AdManager : MonoBehaviour
{
    /// <summary>
    /// Assigned in Start, so Instance() returns null until an AdManager has started, and RemoveAd
    /// depends on that.
    /// </summary>
    private static AdManager _Instance;

    private string AdMobBannerId = string.Empty;
    private string AdMobInterstitialId = string.Empty;

    private bool StartAppInterstitialAdIsReady = false;

    private GoogleMobileAds.Api.BannerView AdMob_BannerView;
    private GoogleMobileAds.Api.InterstitialAd AdMob_InterstitialView;
    private bool AdMobInterstitialLoaded = false;

    private bool BannerIsShowed = false;

    /// <summary>
    /// Key that selects the per-platform section of the settings JSON read in Start.
    /// </summary>
    public static string platformkey = "android";
    public static event Action<bool> didCompleteRewardedVideo;

    public static AdManager Instance()
    {
        return _Instance;
    }

    public static void RemoveAd()
    {
        // The flag is stored in PlayerPrefs, so it persists across launches and makes Start skip
        // the banner from then on.
        PlayerPrefs.SetInt("AdRemoved", 1);
        Instance().HideBanner();
    }

    public static bool IsAdRemoved()
    {
        return PlayerPrefs.GetInt("AdRemoved", 0) == 1;
    }

    void OnDisable()
    {

    }

    void OnEnable()
    {
       
    }

    void Start()
    {
        _Instance = this;

        TextAsset settingsText = Resources.Load<TextAsset>("Game-era.data");
        // Expects top-level keys that are platform names, each holding an object with optional id
        // strings; any id that is absent stays an empty string.
        Dictionary<string, object> settings = Json.Deserialize(settingsText.text) as Dictionary<string, object>;
        Dictionary<string, object> platformSettings = null;

        if (settings.ContainsKey(platformkey))
        {
            platformSettings = settings[platformkey] as Dictionary<string, object>;

            if (platformSettings.ContainsKey("admob_banner_Id"))
            {
                AdMobBannerId = platformSettings["admob_banner_Id"] as string;
            }

            if (platformSettings.ContainsKey("admob_interstitial_Id"))
            {
                AdMobInterstitialId = platformSettings["admob_interstitial_Id"] as string;
            }

            // Preloads only when the platform section exists; otherwise the first preload comes
            // from ShowInterstitialAd, because the interstitial object is still null.
            AdMobPreloadInterstitial();
        }

        

        if (!IsAdRemoved()) ShowBanner();
    }

   
    void OnAdMobInterstitialLoaded(object sender, EventArgs args)
    {
        AdMobInterstitialLoaded = true;
    }

    void OnAdMobInterstitialFailed(object sender, GoogleMobileAds.Api.AdFailedToLoadEventArgs args)
    {
        AdMobInterstitialLoaded = false;
        // Destroying and nulling the failed ad is what lets the next ShowInterstitialAd call start
        // a fresh preload.
        AdMob_InterstitialView.Destroy();
        AdMob_InterstitialView = null;
    }

    void AdMobShowInterstitial()
    {
        if (AdMobInterstitialLoaded)
        {
            // Cleared before showing so that the preload run on close is not blocked by the guard
            // in AdMobPreloadInterstitial.
            AdMobInterstitialLoaded = false;
            AdMob_InterstitialView.Show();
        }
    }

    void OnAdMobInterstitialFinished(object sender, EventArgs args)
    {
        AdMobPreloadInterstitial();
    }

    void AdMobPreloadInterstitial()
    {
        // A loaded ad is kept rather than replaced; otherwise any earlier ad object is destroyed
        // before a new one is created.
        if (!AdMobInterstitialLoaded)
        {
            if (AdMob_InterstitialView != null)
            {
                AdMob_InterstitialView.Destroy();
            }

            AdMob_InterstitialView = new GoogleMobileAds.Api.InterstitialAd(AdMobInterstitialId);

            // Handlers are attached before LoadAd so the load result is not missed.
            AdMob_InterstitialView.AdFailedToLoad += OnAdMobInterstitialFailed;
            AdMob_InterstitialView.AdLoaded += OnAdMobInterstitialLoaded;
            AdMob_InterstitialView.AdClosed += OnAdMobInterstitialFinished;

            GoogleMobileAds.Api.AdRequest request = new GoogleMobileAds.Api.AdRequest.Builder().Build();
            AdMob_InterstitialView.LoadAd(request);
        }
    }

    void AdMobAdLoaded(object sender, EventArgs args)
    {
        // The banner can finish loading after HideBanner has run; in that case it is hidden here,
        // because the flag holds the last requested state.
        if (BannerIsShowed)
        {
        }
        else
        {
            if (AdMob_BannerView != null)
            {
                AdMob_BannerView.Hide();
            }
        }
    }

    public void ShowBanner()
    {
        // Repeated calls are ignored while the banner counts as shown.
        if (BannerIsShowed)
        {
            return;
        }

        BannerIsShowed = true;

        // The first call creates and loads the banner; later calls only show the existing view
        // again.
        if (AdMob_BannerView == null)
        {
            AdMob_BannerView = new GoogleMobileAds.Api.BannerView(AdMobBannerId, GoogleMobileAds.Api.AdSize.Banner, GoogleMobileAds.Api.AdPosition.Bottom);

            GoogleMobileAds.Api.AdRequest request = new GoogleMobileAds.Api.AdRequest.Builder().Build();
            AdMob_BannerView.LoadAd(request);

            AdMob_BannerView.AdLoaded += AdMobAdLoaded;
            return;
        }
        else
        {
            AdMob_BannerView.Show();
        }

        
    }

    public void HideBanner()
    {
        // The flag is cleared even when no banner exists yet, so a banner that loads later is
        // hidden by AdMobAdLoaded.
        BannerIsShowed = false;

        if (AdMob_BannerView != null)
        {
            AdMob_BannerView.Hide();
        }
    }

    public int HasRewardVideo()
    {
        
        return 0;
    }

    public void ShowRewardVideo(int index, Action<bool> callback)
    {
        // Assigning inside the class replaces every earlier subscriber with this single callback.
        didCompleteRewardedVideo = callback;

        if (index == 1 || index == 0)
        {
            return;
        }

       
    }

    public bool ShowInterstitialAd()
    {
        // Returns true only when a loaded interstitial was shown. On false, a preload starts only
        // if no ad object exists, because an existing one may still be loading.
        if (AdMobInterstitialLoaded )
        {
            AdMobShowInterstitial();

            return true;
        }

        if (AdMob_InterstitialView == null) AdMobPreloadInterstitial();
        return false;
    }
}
