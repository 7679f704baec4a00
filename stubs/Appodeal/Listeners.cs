// Stand-in for the Appodeal plug-in's listener interfaces (AppodealAds.Unity.Common): only the callbacks
// the stand-in Appodeal raises. IPermissionGrantedListener is the project's own (src/AppodealAds).
namespace AppodealAds.Unity.Common
{
	public interface IInterstitialAdListener
	{
		void onInterstitialShown();
		void onInterstitialClosed();
	}

	public interface IRewardedVideoAdListener
	{
		void onRewardedVideoShown();
		void onRewardedVideoFinished(double amount, string name);
		void onRewardedVideoClosed(bool finished);
	}

	public interface IBannerAdListener
	{
		void onBannerShown();
	}
}
