// Stand-in for the Heyzap ads SDK, which can't run here: it keeps whether an interstitial ad is loaded
// and tells the display listener, but shows nothing.
namespace Heyzap
{
    public static class HeyzapAds
    {
        public const int FLAG_DISABLE_AUTOMATIC_FETCHING = 1;

        public static void Start(string publisherId, int flags)
        {
        }
    }

    public static class HZInterstitialAd
    {
        public delegate void AdDisplayListener(string adState, string adTag);

        static AdDisplayListener listener;
        static bool available;

        public static void SetDisplayListener(AdDisplayListener displayListener)
        {
            listener = displayListener;
        }

        public static void Fetch()
        {
            available = true;
            listener?.Invoke("available", null);
        }

        public static bool IsAvailable()
        {
            return available;
        }

        public static void Show()
        {
            available = false;
            listener?.Invoke("show", null);
        }
    }
}
