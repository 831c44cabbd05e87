/*
 * Persistent singleton that holds the player's progress and settings: the level target, the mute
 * flag, the total break count, the no-ads purchase, the chosen ship, the Google Play login status
 * and three achievement flags. On the first Awake, init sets defaults and then, if a save exists,
 * replaces each field with its saved value from SaveGameManager when that load succeeds. The
 * setters for level, mute, purchase, ship and login call FullSave right away. AddToTotalBreaks and
 * the speed-line and shield-crash setters only change memory. SetCurrentShipId raises shipChanged
 * before it records the achievement and saves.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using UnityEngine.Events;

[Serializable]
public class ShipChangedEvent : UnityEvent<ShipId> {

}

public class GameManager : MonoBehaviour
{
    void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
            DontDestroyOnLoad(gameObject);
            // Only the first instance loads state, so a duplicate from a reloaded scene is
            // destroyed below instead of resetting the values.
            init();
        }
        else if (Instance != this)
        {
            Destroy(gameObject);
        }
    }

    void init()
    {
        currentTarget = 5;
        muted = false;
        totalBreaks = 0;
        hasBoughtNoAds = false;
        CurrentShipId = ShipId.ship1;
        googlePlayStatus = GooglePlayLoginStatus.NeverTried;
        pickedDifferentShip = false;
        speedLineBroken = false;
        hasShieldCrashed = false;

        // SaveGameManager.Instance is used without a null check, so it must be assigned before
        // this Awake runs or the access throws.
        if (SaveGameManager.Instance.SaveGameExists()) {
            LoadResult<int> loadLevel = SaveGameManager.Instance.LoadStdModeLevel();

            // Each field loads on its own, so one failed load keeps only that default. For
            // example, if the level fails but mute succeeds, the level stays 5 and the mute flag
            // comes from the save.
            if (loadLevel.success)
                currentTarget = loadLevel.value;
            

            LoadResult<bool> loadMuted = SaveGameManager.Instance.LoadMuted();

            if (loadMuted.success)
                muted = loadMuted.value;


            LoadResult<int> loadTotalBreaks = SaveGameManager.Instance.LoadTotalBreaks();

            if (loadTotalBreaks.success)
                totalBreaks = loadTotalBreaks.value;


            LoadResult<bool> loadNoAds = SaveGameManager.Instance.LoadNoAds();

            if (loadNoAds.success)
                hasBoughtNoAds = loadNoAds.value;


            LoadResult<ShipId> loadCurrentShipId = SaveGameManager.Instance.LoadShipId();

            if (loadCurrentShipId.success)
                CurrentShipId = loadCurrentShipId.value;


            LoadResult<GooglePlayLoginStatus> loadLoginStatus = SaveGameManager.Instance.LoadGooglePlayLoginStatus();

            if (loadLoginStatus.success)
                googlePlayStatus = loadLoginStatus.value;


            LoadResult<bool> loadShieldCrashStatus = SaveGameManager.Instance.LoadShieldCrashAchievement();

            if (loadShieldCrashStatus.success)
                hasShieldCrashed = loadShieldCrashStatus.value;
            

            LoadResult<bool> loadPickedOtherShip = SaveGameManager.Instance.LoadShipPickedAchievement();

            if (loadPickedOtherShip.success)
                pickedDifferentShip = loadPickedOtherShip.value;


            LoadResult<bool> loadBrokenSpeedLine = SaveGameManager.Instance.LoadSpeedLineAchievement();

            if (loadBrokenSpeedLine.success)
                speedLineBroken = loadBrokenSpeedLine.value;
        }
    }

    public void IncrementLevel()
    {
        // The new level is written to the save immediately, so a quit right after a level-up keeps
        // it.
        currentTarget++;
        SaveGameManager.Instance.FullSave();
    }

    public int GetCurrentLevel()
    {
        return currentTarget;
    }

    public int GetTotalBreaks()
    {
        return totalBreaks;
    }

    /// <summary>
    /// There is no bound check, so a negative argument lowers the total.
    /// </summary>
    public void AddToTotalBreaks(int newBreaks)
    {
        totalBreaks += newBreaks;
    }

    public bool HasPickedOtherShip()
    {
        return pickedDifferentShip;
    }

    public void RegisterShipPick()
    {
        // Achievements are posted only on the first pick; later calls change nothing.
        if (!pickedDifferentShip)
        {
            pickedDifferentShip = true;
            AchievementsManager.Instance.PostAchievements();
        }
    }

    public bool HasBrokenSpeedLine()
    {
        return speedLineBroken;
    }

    public void RegisterSpeedLineBreak()
    {
        speedLineBroken = true;
    }

    public bool HasSurvivedCrashWithShield()
    {
        return hasShieldCrashed;
    }

    public void RegisterShieldCrash()
    {
        hasShieldCrashed = true;
    }

    public bool BoughtNoAds()
    {
        return hasBoughtNoAds;
    }

    public void RegisterBoughtNoAds()
    {
        hasBoughtNoAds = true;
        SaveGameManager.Instance.FullSave();
    }

    public bool IsMuted()
    {
        return muted;
    }

    public void RegisterMuteChange(bool muted)
    {
        this.muted = muted;
        SaveGameManager.Instance.FullSave();
    }

    public void SetCurrentShipId(ShipId id)
    {
        CurrentShipId = id;

        // Listeners get the new id before the achievement and the save. The event fires even when
        // the id is unchanged.
        shipChanged.Invoke(CurrentShipId);

        // Choosing ship1 never clears pickedDifferentShip once it is set.
        if (id != ShipId.ship1)
        {
            RegisterShipPick();
        }

        SaveGameManager.Instance.FullSave();
    }

    public GooglePlayLoginStatus GetGooglePlayLoginStatus()
    {
        return googlePlayStatus;
    }

    public void RegisterGooglePlayLoginAttempt(GooglePlayLoginStatus loginStatus)
    {
        googlePlayStatus = loginStatus;
        SaveGameManager.Instance.FullSave();
    }

    public static GameManager Instance { get; private set; }

    public int testLevel;
    public ShipChangedEvent shipChanged;
    public ShipId CurrentShipId { get; private set; }
    /// <summary>
    /// The level target; it defaults to 5 when no save or level load succeeds.
    /// </summary>
    private int currentTarget;
    private bool hasBoughtNoAds;
    private bool muted;
    private int totalBreaks;
    private GooglePlayLoginStatus googlePlayStatus;
    private bool hasShieldCrashed;
    private bool speedLineBroken;
    private bool pickedDifferentShip;
}
