// Stand-in for the Google Mobile Ads Unity plug-in (GoogleMobileAds.Api): no network, LoadAd loads at once.
using System;

namespace GoogleMobileAds.Api
{
    public static class MobileAds
    {
        // A test sets this to make every LoadAd fail (OnAdFailedToLoad) instead of loading.
        public static bool FailLoads;

        public static void Initialize(string appId)
        {
        }
    }

    public class AdSize
    {
        public static readonly AdSize Banner = new AdSize();
    }

    public enum AdPosition
    {
        Bottom
    }

    public class AdRequest
    {
        public class Builder
        {
            public AdRequest Build()
            {
                return new AdRequest();
            }
        }
    }

    public class AdFailedToLoadEventArgs : EventArgs
    {
        public string Message;
    }

    public class Reward : EventArgs
    {
        public string Type;
        public double Amount;
    }

    // Shared loading of the three ad kinds.
    public abstract class Ad
    {
        public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;

        protected bool loaded;

        protected void Load()
        {
            loaded = !MobileAds.FailLoads;
            if (!loaded)
            {
                OnAdFailedToLoad?.Invoke(this, new AdFailedToLoadEventArgs { Message = "No fill" });
            }
        }
    }

    public class RewardBasedVideoAd : Ad
    {
        public static readonly RewardBasedVideoAd Instance = new RewardBasedVideoAd();

        public event EventHandler<Reward> OnAdRewarded;

        public void LoadAd(AdRequest request, string adUnitId)
        {
            Load();
        }

        public bool IsLoaded()
        {
            return loaded;
        }

        // Watching the video to its end pays the reward; the ad is then used up.
        public void Show()
        {
            loaded = false;
            OnAdRewarded?.Invoke(this, new Reward { Type = "coins", Amount = 1 });
        }
    }

    public class InterstitialAd : Ad
    {
        public event EventHandler<EventArgs> OnAdClosed;

        public InterstitialAd(string adUnitId)
        {
        }

        public void LoadAd(AdRequest request)
        {
            Load();
        }

        public bool IsLoaded()
        {
            return loaded;
        }

        // Closed at once; the ad is then used up.
        public void Show()
        {
            loaded = false;
            OnAdClosed?.Invoke(this, EventArgs.Empty);
        }
    }

    public class BannerView : Ad
    {
        public BannerView(string adUnitId, AdSize adSize, AdPosition position)
        {
        }

        public void LoadAd(AdRequest request)
        {
            Load();
        }

        public void Show()
        {
        }

        public void Hide()
        {
        }
    }
}
