// A plain stand-in of the Google Mobile Ads service (not rebuilt): it serves no real ads. A load succeeds
// unless the ad unit id is empty or the network is off, and answers on a later frame; Show and Hide
// print what the player sees.
using System;
using UnityEngine;

namespace GoogleMobileAds.Api
{
    public enum AdSize { Banner }

    public enum AdPosition { Bottom }

    public class AdRequest
    {
        public class Builder
        {
            public AdRequest Build() { return new AdRequest(); }
        }
    }

    public class AdFailedToLoadEventArgs : EventArgs
    {
        public string Message;
    }

    public class BannerView
    {
        readonly string adUnitId;
        bool loaded, shown = true;

        public event EventHandler<EventArgs> AdLoaded;

        public BannerView(string adUnitId, AdSize size, AdPosition position) { this.adUnitId = adUnitId; }

        /// <summary>
        /// An empty id or no network gives no event at all in this stub; the real banner raises its
        /// failed-to-load event.
        /// </summary>
        public void LoadAd(AdRequest request)
        {
            Engine.NextFrame(() =>
            {
                if (string.IsNullOrEmpty(adUnitId) || Engine.Offline) return;
                loaded = true;
                Display(shown);
                AdLoaded?.Invoke(this, EventArgs.Empty);
            });
        }

        public void Show() { Display(true); }

        public void Hide() { Display(false); }

        void Display(bool on)
        {
            shown = on;
            if (loaded) Console.WriteLine(on ? $"[ad] banner {adUnitId} shown at the bottom" : "[ad] banner hidden");
        }
    }

    // Shown full screen; the player closes it on the next frame.
    public class InterstitialAd
    {
        readonly string adUnitId;
        bool loaded, destroyed;

        public event EventHandler<EventArgs> AdLoaded, AdClosed;
        public event EventHandler<AdFailedToLoadEventArgs> AdFailedToLoad;

        public InterstitialAd(string adUnitId) { this.adUnitId = adUnitId; }

        public void LoadAd(AdRequest request)
        {
            Engine.NextFrame(() =>
            {
                if (destroyed) return;
                if (string.IsNullOrEmpty(adUnitId) || Engine.Offline)
                {
                    string message = Engine.Offline ? "no network" : "no ad unit id";
                    Console.WriteLine("[ad] interstitial failed to load: " + message);
                    AdFailedToLoad?.Invoke(this, new AdFailedToLoadEventArgs { Message = message });
                    return;
                }
                loaded = true;
                Console.WriteLine($"[ad] interstitial {adUnitId} loaded");
                AdLoaded?.Invoke(this, EventArgs.Empty);
            });
        }

        public void Show()
        {
            if (!loaded || destroyed) return;
            loaded = false;
            Console.WriteLine("[ad] interstitial shown full screen");
            Engine.NextFrame(() =>
            {
                Console.WriteLine("[ad] interstitial closed by the player");
                AdClosed?.Invoke(this, EventArgs.Empty);
            });
        }

        public void Destroy() { destroyed = true; }
    }
}
