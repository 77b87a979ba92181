// Stand-in for Google Mobile Ads, with no network: an interstitial ad is blank, loads at once and, when shown,
// opens and is closed at once, telling its listener each step.
using Android.Content;
using Android.Views;

namespace Android.Gms.Ads
{
    public static class MobileAds
    {
        // Nothing to set up: no ads are fetched
        public static void Initialize(Context context)
        {
        }
    }

    public abstract class AdListener : Java.Lang.Object
    {
        public virtual void OnAdLoaded()
        {
        }

        public virtual void OnAdFailedToLoad(int errorCode)
        {
        }

        public virtual void OnAdOpened()
        {
        }

        public virtual void OnAdClosed()
        {
        }

        public virtual void OnAdLeftApplication()
        {
        }
    }

    public class AdRequest : Java.Lang.Object
    {
        public class Builder : Java.Lang.Object
        {
            public AdRequest Build()
            {
                return new AdRequest();
            }
        }
    }

    public class AdSize : Java.Lang.Object
    {
        public static readonly AdSize Fluid = new AdSize();
    }

    public class AdView : ViewGroup
    {
        public AdView(Context context)
        {
        }

        public AdSize AdSize { get; set; }

        public string AdUnitId { get; set; }

        // A blank ad holds nothing to free
        public void Destroy()
        {
        }
    }

    public class InterstitialAd : Java.Lang.Object
    {
        public InterstitialAd(Context context)
        {
        }

        public string AdUnitId { get; set; }

        public AdListener AdListener { get; set; }

        public bool IsLoaded { get; private set; }

        // A blank ad loads at once
        public bool IsLoading
        {
            get { return false; }
        }

        public void LoadAd(AdRequest request)
        {
            IsLoaded = true;
            AdListener.OnAdLoaded();
        }

        // An interstitial ad is shown once
        public void Show()
        {
            IsLoaded = false;
            AdListener.OnAdOpened();
            AdListener.OnAdClosed();
        }
    }
}
