/*
 * Wraps the Google Mobile Ads SDK in static state. Init initializes the SDK, creates one rewarded
 * ad, one interstitial and one bottom banner, hooks their events and requests the first load of
 * each. ShowRewardAds and ShowInterstitialAds only show an ad that has finished loading, and they
 * report whether they did. Events drive the reloading: the rewarded ad reloads after a reward is
 * granted and the interstitial after it closes. Load failures are only logged, and the rewarded
 * failure is also passed to SysInfoPanel. Init must run before any other public member, because
 * every ad field is null until then.
 */
using UnityEngine;
using GoogleMobileAds.Api;
using System;

public static class AdMobUtil
{
    static string appId = "YOUR_ADMOB_APP_ID";

    static string rewardUnitId = "YOUR_REWARD_AD_UNIT_ID";      //奖励广告ID

    static string interstitialUnitId = "YOUR_INTERSTITIAL_AD_UNIT_ID";//插屏广告ID

    static string bannerUnitId = "YOUR_BANNER_AD_UNIT_ID";      //Banner广告ID

    static RewardBasedVideoAd rewardAd;

    static InterstitialAd interstitialAd;

    static BannerView bannerAd;

    public static void Init()
    {
        //初始化AdMob
        MobileAds.Initialize(appId);

        //创建广告--------------------------
        rewardAd = RewardBasedVideoAd.Instance;
        // The reward ad is a shared instance. It is requested here and again after each reward.
        rewardAd.OnAdFailedToLoad += HandleRewardFailedToLoad;
        rewardAd.OnAdRewarded += HandleRewardRewarded;
        
        // Created once and reused; each later LoadAd call on this same object comes from
        // HandleInterstitialOnAdClosed.
        interstitialAd = new InterstitialAd(interstitialUnitId);
        interstitialAd.OnAdFailedToLoad += HandleInterstitialOnAdFailedToLoad;
        interstitialAd.OnAdClosed += HandleInterstitialOnAdClosed;

        bannerAd = new BannerView(bannerUnitId, AdSize.Banner, AdPosition.Bottom);
        bannerAd.OnAdFailedToLoad += HandleBannerOnAdFailedToLoad;

        //预加载广告
        RequestReward();
        RequestInterstitial();
        RequestBanner();
    }

    /// <summary>
    /// Showing or hiding only toggles the existing banner; it does not request a new one.
    /// </summary>
    public static void SetBannerShow(bool show)
    {
        if (show)
        {
            bannerAd.Show();
        }
        else
        {
            bannerAd.Hide();
        }
    }

    //广告预加载
    static void RequestReward()
    {
        AdRequest request = new AdRequest.Builder().Build();
        rewardAd.LoadAd(request, rewardUnitId);
    }

    //广告预加载
    static void RequestInterstitial()
    {
        AdRequest request = new AdRequest.Builder().Build();
        interstitialAd.LoadAd(request);
    }

    static void RequestBanner()
    {
        AdRequest request = new AdRequest.Builder().Build();
        bannerAd.LoadAd(request);
    }

    //显示奖励广告
    public static bool ShowRewardAds()
    {
        // When nothing is loaded this returns false without showing or requesting anything, so the
        // caller decides what to do instead.
        bool isLoad = rewardAd.IsLoaded();
        if (isLoad)
        {
            rewardAd.Show();
        }
        return isLoad;
    }

    //显示插屏广告
    public static bool ShowInterstitialAds()
    {
        bool isLoad = interstitialAd.IsLoaded();
        if (isLoad)
        {
            interstitialAd.Show();
        }
        return isLoad;
    }

    //广告相关回调函数------------------------------------------------

    public static void HandleRewardFailedToLoad(object sender, AdFailedToLoadEventArgs args)
    {
        Debug.LogError("HandleRewardBasedVideoFailedToLoad event received with message: " + args.Message);
        SysInfoPanel.OpenWith("Load Fail: " + args.Message, 2f);
    }

    public static void HandleRewardRewarded(object sender, Reward args)
    {
        string type = args.Type;
        double amount = args.Amount;
        Debug.LogError("HandleRewardRewarded：" + amount + " " + type);

        // Requesting again here gives the next ShowRewardAds call a loaded ad; the Type and Amount
        // above are only logged, and nothing in this handler credits the player.
        RequestReward();
    }

    static void HandleInterstitialOnAdFailedToLoad(object sender, EventArgs args)
    {
        Debug.LogError("HandleInterstitialOnAdFailedToLoad");
    }

    static void HandleInterstitialOnAdClosed(object sender, EventArgs args)
    {
        RequestInterstitial();
    }

    static void HandleBannerOnAdFailedToLoad(object sender, EventArgs args)
    {
        Debug.LogError("HandleBannerOnAdFailedToLoad");
    }
}
