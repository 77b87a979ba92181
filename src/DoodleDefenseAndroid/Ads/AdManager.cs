/*
 * Manages one interstitial ad and the view that hosts it while it is on screen. The ad and its
 * listener are created lazily on first use, and LoadAd requests an ad. ShowAd swaps the activity's
 * content to an AdView, and CloseAd swaps it back. Update must be called repeatedly: it counts
 * calls down to periodic checks that reload a missing or failed ad, backing off while offline, and
 * it closes the ad once the listener reports a close or a departure from the app.
 */
using System;

using Android.Content;
using Android.Gms.Ads;
using Android.Views;
using Android.Widget;
using Doodle_Defense;
using Doodle_Defense.GameMaterial;
using Java.Lang;
using Microsoft.Xna.Framework;

namespace DoodleDefenseAndroid.Ads
{
    public class AdManager
    {
        InterstitialAd _Ad;

        DDAdListener _Listener;

        AdView _AdView;

        const string adId = "ca-app-pub-XXXXXXXXXXXXXXXX/XXXXXXXXXX";

        bool _Initialized = false;

        /// <summary>
        /// Set only when a load request throws; after that Initialize, LoadAd and Update all do
        /// nothing for the life of this object.
        /// </summary>
        bool _CriticalFailure = false;

        bool _ShowingAd = false;

        /// <summary>
        /// counter is decremented once per Update call and reloaded from resetAmount at each check;
        /// resetAmount grows while offline, up to maxWait.
        /// </summary>
        int resetAmount = 60;
        int counter = 60;
        int maxWait = 7200;

        int consecutiveFailure = 0;

        /// <summary>
        /// Creates the listener and ad at most once; if construction throws, _Initialized stays
        /// false, so the next call tries again.
        /// </summary>
        public void Initialize()
        {
            if (!_Initialized && !_CriticalFailure)
            {
                try
                {
                    _Listener = new DDAdListener(Game.Activity);

                    _Ad = new InterstitialAd(Microsoft.Xna.Framework.Game.Activity)
                    {
                        AdUnitId = adId,
                        AdListener = _Listener,
                    };
                    _Initialized = true;
                }
                catch (System.Exception e)
                {

                }
            }
        }

        /// <summary>
        /// Calls Initialize first, so it works before any explicit setup, and skips the request
        /// while a load is already in progress.
        /// </summary>
        public void LoadAd()
        {
            Initialize();

            if (_Initialized && !_CriticalFailure)
            {
                try
                {
                    if (_Listener != null && _Ad != null && !_Ad.IsLoading)
                    {
                        _Listener.ResetStatus();

                        AdRequest adRequest = new AdRequest.Builder().Build();

                        if (_Listener != null)
                        {
                            _Listener.ResetStatus();
                        }

                        _Ad.LoadAd(adRequest);
                    }
                }
                catch (System.Exception e)
                {
                    _CriticalFailure = true;
                }
            }
        }

        /// <summary>
        /// Returns true only when a loaded ad was shown; the AdView is still created even when
        /// nothing is ready.
        /// </summary>
        public bool ShowAd()
        {
            bool didShow = false;

            if (_Initialized && _Ad != null)
            {
                // if not initialized
                CreateAdView();

                if (_Ad.IsLoaded)
                {
                    _ShowingAd = true;

                    // The ad view replaces the activity's content here; CloseAd restores MainView
                    // afterwards.
                    Game.Activity.SetContentView(_AdView);

                    _Ad.Show();

                    didShow = true;
                }
            }

            return didShow;
        }

        public bool IsAdOpen
        {
            get
            {
                return _ShowingAd;
            }
        }

        private void CreateAdView()
        {
            if (_AdView == null)
            {
                _AdView = new AdView(Game.Activity);

                int padding = 20;
                _AdView.SetPadding(padding, padding, padding, padding);

                _AdView.AdSize = AdSize.Fluid;
                _AdView.AdUnitId = adId;
            }
        }

        /// <summary>
        /// Clears the showing flag, requests the next ad, and tears down the ad view. It then
        /// restores the main content and starts the activity again.
        /// </summary>
        public void CloseAd()
        {
            _ShowingAd = false;

            if (_Listener != null)
            {
                _Listener.ResetStatus();
            }

            LoadAd();

            try
            {
                if (_AdView != null)
                {
                    ViewGroup viewgroup = (ViewGroup)_AdView.Parent;
                    // The view is destroyed and cleared only when it has a parent; otherwise it is
                    // kept for CreateAdView to reuse.
                    if (viewgroup != null)
                    {
                        viewgroup.RemoveView(_AdView);
                        _AdView.Destroy();

                        _AdView.Dispose();
                        _AdView = null;
                    }
                }
            }
            catch (System.Exception e)
            {
            }

            Game.Activity.SetContentView(Doodle_Defense.Activity.Instance.MainView);

            Intent intent = new Intent(Game.Activity.ApplicationContext, typeof(Doodle_Defense.Activity));
            Game.Activity.StartActivity(intent);

        }

        public void Update()
        {
            if (_Listener != null && _Initialized && !_CriticalFailure)
            {
                // With counter at 60, the first check runs on the 61st call, when counter reaches
                // -1.
                if (--counter < 0)
                {
                    counter = resetAmount;

                    // Reload when the listener reports a failed load, or when the ad is neither
                    // loaded nor loading.
                    if (_Listener.AdFailedToLoad ||
                        (_Ad != null && !_Ad.IsLoaded && !_Ad.IsLoading))
                    {
                        // test for connection
                        if (MiscHelper.IsNetworkAvailable())
                        {
                            consecutiveFailure = 0;
                            resetAmount = 60;
                            counter = resetAmount;

                            LoadAd();
                        }
                        else
                        {
                            // Each offline check stretches the wait by 450 calls: 60, 510, 960 and
                            // so on, until the sixteenth would reach 7260 and is capped at 7200.
                            resetAmount += 450;
                            if (resetAmount > maxWait)
                            {
                                resetAmount = maxWait;
                            }

                            counter = resetAmount;
                            consecutiveFailure++;
                        }
                    }
                }

                // This is checked on every Update, not only when the countdown expires.
                if (_Listener.AdClosed ||
                    _Listener.AdLeftApplication)
                {
                    CloseAd();
                }
            }
        }
    }
}
