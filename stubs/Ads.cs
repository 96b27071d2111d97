// Stand-in for the Google Mobile Ads Unity plugin (GoogleMobileAds.Api, legacy API): a plain ad service, no network.
using System;
using UnityEngine;

namespace GoogleMobileAds.Api
{
    public static class MobileAds
    {
        public static void Initialize(string appId)
        {
            Debug.Log("ads: MobileAds.Initialize " + appId);
        }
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

    public class AdSize
    {
        public static readonly AdSize Banner = new AdSize();
    }

    public enum AdPosition
    {
        Bottom
    }

    public class Reward : EventArgs
    {
    }

    public class AdFailedToLoadEventArgs : EventArgs
    {
    }

    public class RewardBasedVideoAd
    {
        public static readonly RewardBasedVideoAd Instance = new RewardBasedVideoAd();
        private bool loaded;

        public event EventHandler<Reward> OnAdRewarded;
        public event EventHandler<EventArgs> OnAdClosed;

        /// <summary>
        /// Marks the ad loaded at once, with no network; the plugin loads asynchronously and may
        /// fail.
        /// </summary>
        public void LoadAd(AdRequest request, string adUnitId)
        {
            Debug.Log("ads: RewardBasedVideoAd.LoadAd " + adUnitId);
            loaded = true;
        }

        public bool IsLoaded()
        {
            Debug.Log("ads: RewardBasedVideoAd.IsLoaded " + loaded);
            return loaded;
        }

        /// <summary>
        /// Raises the reward event and then the close event synchronously inside Show, where the
        /// plugin raises them later from the ad's own callbacks.
        /// </summary>
        public void Show()
        {
            Debug.Log("ads: RewardBasedVideoAd.Show" + (loaded ? "" : " (not loaded)"));
            if (loaded)
            {
                loaded = false;
                OnAdRewarded?.Invoke(this, new Reward());
                OnAdClosed?.Invoke(this, EventArgs.Empty);
            }
        }
    }

#pragma warning disable CS0067
    public class BannerView
    {
        public event EventHandler<EventArgs> OnAdLoaded;
        public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;

        public BannerView(string adUnitId, AdSize adSize, AdPosition position)
        {
            Debug.Log("ads: new BannerView " + adUnitId + " " + position);
        }

        /// <summary>
        /// Raises OnAdLoaded synchronously and never OnAdFailedToLoad, where the plugin reports one
        /// of them once the request completes.
        /// </summary>
        public void LoadAd(AdRequest request)
        {
            Debug.Log("ads: BannerView.LoadAd");
            OnAdLoaded?.Invoke(this, EventArgs.Empty);
        }

        public void Destroy()
        {
            Debug.Log("ads: BannerView.Destroy");
        }
    }

    public class InterstitialAd
    {
        private bool loaded;

        public InterstitialAd(string adUnitId)
        {
            Debug.Log("ads: new InterstitialAd " + adUnitId);
        }

        public void LoadAd(AdRequest request)
        {
            Debug.Log("ads: InterstitialAd.LoadAd");
            loaded = true;
        }

        public bool IsLoaded()
        {
            Debug.Log("ads: InterstitialAd.IsLoaded " + loaded);
            return loaded;
        }

        public void Show()
        {
            Debug.Log("ads: InterstitialAd.Show" + (loaded ? "" : " (not loaded)"));
            loaded = false;
        }

        public void Destroy()
        {
            Debug.Log("ads: InterstitialAd.Destroy");
            loaded = false;
        }
    }
}
