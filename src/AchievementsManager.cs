/*
 * Keeps one achievements object across scene loads and reports each achievement that GameManager
 * says is earned to Social, at full progress. Post ignores whether the report succeeded.
 */
using UnityEngine;

public class AchievementsManager : MonoBehaviour
{
    public const string pickedOtherShipId = "achievement_picked_other_ship";
    public const string brokenSpeedLineId = "achievement_broken_speed_line";
    public const string survivedCrashWithShieldId = "achievement_survived_crash_with_shield";

    /// <summary>
    /// A second copy, as made by a reload, destroys its own object and leaves Instance on the first
    /// one.
    /// </summary>
    void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
            DontDestroyOnLoad(gameObject);
        }
        else if (Instance != this)
        {
            Destroy(gameObject);
        }
    }

    public void PostAchievements()
    {
        if (GameManager.Instance.HasPickedOtherShip())
            Post(pickedOtherShipId);

        if (GameManager.Instance.HasBrokenSpeedLine())
            Post(brokenSpeedLineId);

        if (GameManager.Instance.HasSurvivedCrashWithShield())
            Post(survivedCrashWithShieldId);
    }

    void Post(string id)
    {
        Social.ReportProgress(id, 100.0, (bool success) => { });
    }

    public static AchievementsManager Instance { get; private set; }
}
