/*
 * Turns Android.Gms.Ads callbacks into public flags that other code can poll. When an ad is closed
 * or the user leaves the app, it also calls CloseAd on Game1._instance.adManager.
 */
using Android.Gms.Ads;
using Android.Content;
using Android.Views;

public class DDAdListener : AdListener
{
	Context context;
	public bool AdLoaded;
	public bool AdFailedToLoad;
	public bool AdOpened;
	public bool AdClosed;
	public bool AdLeftApplication;

	public DDAdListener(Context context)
	{
		this.context = context;
	}

	/// <summary>
	/// Flags stay set once raised, so call this before a new request if a later poll must see only
	/// fresh events.
	/// </summary>
	public void ResetStatus()
	{
		this.AdLoaded = false;
		this.AdFailedToLoad = false;
		this.AdOpened = false;
		this.AdClosed = false;
		this.AdLeftApplication = false;
	}

	public override void  OnAdLoaded ()
	{
		AdLoaded = true;
	}

	public override void  OnAdFailedToLoad (int errorCode)
	{
		AdFailedToLoad = true;
	}

	public override void  OnAdOpened ()
	{
		AdOpened = true;
		AdClosed = false;
	}

	public override void  OnAdClosed ()
	{
		Doodle_Defense.Game1._instance.adManager.CloseAd();
		AdOpened = false;
		AdClosed = true;
	}

	public override void  OnAdLeftApplication ()
	{
		Doodle_Defense.Game1._instance.adManager.CloseAd();
		AdLeftApplication = true;
	}
}
