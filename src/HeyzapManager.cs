/*
 * Persistent singleton that starts Heyzap with automatic fetching off and shows interstitials on
 * request. ShowAd shows one only when no-ads is not bought, the level is at least 15, and more
 * than timePerAd real seconds have passed since the last shown ad. If no ad is loaded, it only
 * requests a fetch, so the ad can appear on a later call.
 */
using UnityEngine;
using UnityEngine.UI;
using Heyzap;

public class HeyzapManager : MonoBehaviour {

    // Use this for initialization
    void Awake () {
        if (Instance == null)
        {
            Instance = this;
            DontDestroyOnLoad(gameObject);
            Init();
        }
        else if (Instance != this)
        {
            Destroy(gameObject);
        }
    }

    void Init()
    {
        string publisherID = "YOUR_HEYZAP_PUBLISHER_ID";

        HeyzapAds.Start(publisherID, HeyzapAds.FLAG_DISABLE_AUTOMATIC_FETCHING);

        HZInterstitialAd.AdDisplayListener listener = delegate (string adState, string adTag)
        {
        };
        HZInterstitialAd.SetDisplayListener(listener);

        // Starting at -90 lets the first ad show once realtime passes 60 s, because 60 - (-90) =
        // 150 and the check needs more than 150.
        lastAdTime = - adOffset;
    }

    public void ShowAd() {


        float time = Time.realtimeSinceStartup;
        bool isTimeForNewAd = time - lastAdTime > timePerAd;
     
        if (!GameManager.Instance.BoughtNoAds() && GameManager.Instance.GetCurrentLevel() >= 15 && isTimeForNewAd) {
            if (HZInterstitialAd.IsAvailable ()) {
                HZInterstitialAd.Show();
                // The timer resets only when an ad is actually shown; a fetch does not delay the
                // next attempt.
                lastAdTime = time;
            } else {
                HZInterstitialAd.Fetch ();
            }
        }
    }

    public static HeyzapManager Instance { get; private set; }
    float lastAdTime;

    readonly float timePerAd = 150f; //seconds
    readonly float adOffset = 90; //offset for starting new ads
}
