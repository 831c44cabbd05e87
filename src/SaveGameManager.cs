/*
 * Stores settings and progress as key=value lines in save.txt under the persistent data path.
 * FullSave rewrites the whole file from GameManager's current values. Each Load method rereads the
 * file and parses one key with a TryParse-shaped parser. One instance survives scene loads, and
 * duplicates destroy themselves.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.IO;

public class SaveGameManager : MonoBehaviour
{
    /// <summary>
    /// Has the shape of int.TryParse, bool.TryParse and Enum.TryParse, so those are passed in
    /// directly.
    /// </summary>
    delegate bool Parser<T>(string text, out T value);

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

    public bool SaveGameExists()
    {
        return File.Exists(SavePath());
    }

    public LoadResult<int> LoadStdModeLevel()
    {
        return Load<int>("level", int.TryParse);
    }

    public LoadResult<bool> LoadMuted()
    {
        return Load<bool>("muted", bool.TryParse);
    }

    public LoadResult<int> LoadTotalBreaks()
    {
        return Load<int>("totalBreaks", int.TryParse);
    }

    public LoadResult<bool> LoadNoAds()
    {
        return Load<bool>("noAds", bool.TryParse);
    }

    public LoadResult<ShipId> LoadShipId()
    {
        return Load<ShipId>("shipId", Enum.TryParse);
    }

    public LoadResult<GooglePlayLoginStatus> LoadGooglePlayLoginStatus()
    {
        return Load<GooglePlayLoginStatus>("googlePlayStatus", Enum.TryParse);
    }

    public LoadResult<bool> LoadShieldCrashAchievement()
    {
        return Load<bool>("hasShieldCrashed", bool.TryParse);
    }

    public LoadResult<bool> LoadShipPickedAchievement()
    {
        return Load<bool>("pickedDifferentShip", bool.TryParse);
    }

    public LoadResult<bool> LoadSpeedLineAchievement()
    {
        return Load<bool>("speedLineBroken", bool.TryParse);
    }

    public void FullSave()
    {
        GameManager game = GameManager.Instance;
        // Bools are written by ToString as True or False, which bool.TryParse reads back; enums
        // are written by name.
        File.WriteAllLines(SavePath(), new string[] {
            "level=" + game.GetCurrentLevel(),
            "muted=" + game.IsMuted(),
            "totalBreaks=" + game.GetTotalBreaks(),
            "noAds=" + game.BoughtNoAds(),
            "shipId=" + game.CurrentShipId,
            "googlePlayStatus=" + game.GetGooglePlayLoginStatus(),
            "hasShieldCrashed=" + game.HasSurvivedCrashWithShield(),
            "pickedDifferentShip=" + game.HasPickedOtherShip(),
            "speedLineBroken=" + game.HasBrokenSpeedLine()
        });
    }

    /// <summary>
    /// Reads the file on each call and throws FileNotFoundException if it is missing, which
    /// SaveGameExists tests for. A missing key leaves success false and value at its default, and a
    /// repeated key is decided by its last line. For example, "level=6" gives true and 6, while
    /// "shipId=ship?" gives false.
    /// </summary>
    LoadResult<T> Load<T>(string key, Parser<T> parse)
    {
        LoadResult<T> result = new LoadResult<T>();
        foreach (string line in File.ReadAllLines(SavePath()))
        {
            // The "=" in the prefix stops a key from matching a longer key that begins with it.
            if (line.StartsWith(key + "="))
                result.success = parse(line.Substring(key.Length + 1), out result.value);
        }
        return result;
    }

    string SavePath()
    {
        return Path.Combine(Application.persistentDataPath, "save.txt");
    }

    public static SaveGameManager Instance { get; private set; }
}
