/*
 * Runs the game's scene outside the engine under xUnit. Each test gets a fresh temp save folder, a
 * fixed random seed, cleared achievement reports, declined payments, no pending ad and a newly
 * loaded scene. Restart unloads and reloads the scene, so state can only come back through
 * save.txt. Tests run one at a time because manager instances, Social, purchasing and ad state are
 * static and shared.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Heyzap;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class GameTests : IDisposable
{
    Scene scene;

    public GameTests()
    {
        // A new folder per test keeps save files apart; Dispose deletes it.
        Application.persistentDataPath = Directory.CreateTempSubdirectory().FullName;
        // A fixed seed makes the chance-based assertions repeatable.
        UnityEngine.Random.InitState(7);
        Social.reportedProgress.Clear();
        UnityPurchasing.takesPayment = false;
        // An ad left loaded by an earlier test is shown, so IsAvailable starts false.
        if (HZInterstitialAd.IsAvailable())
            HZInterstitialAd.Show();
        scene = Scene.Load();
    }

    public void Dispose()
    {
        scene.Unload();
        Directory.Delete(Application.persistentDataPath, true);
    }

    GameManager Restart()
    {
        scene.Unload();
        scene = Scene.Load();
        return GameManager.Instance;
    }

    static MonoBehaviour[] Managers()
    {
        return new MonoBehaviour[] { SaveGameManager.Instance, AchievementsManager.Instance, GameManager.Instance, HeyzapManager.Instance, InappManager.Instance };
    }

    /// <summary>
    /// Generates from an empty history, which the tests treat as the start of a break run.
    /// </summary>
    List<Line> Breaks(int level, int score = 0)
    {
        return scene.generator.Generate(level, score, new List<Line>(), Game.GameState.Play);
    }

    /// <summary>
    /// Generates what follows a fresh break run at the same level, in the given state.
    /// </summary>
    List<Line> Follow(int level, Game.GameState state = Game.GameState.Play)
    {
        return scene.generator.Generate(level, 0, Breaks(level), state);
    }

    /// <summary>
    /// Repeats a generation so that chance-based cases show up under the fixed seed.
    /// </summary>
    static List<List<Line>> Rounds(Func<List<Line>> round, int count = 60)
    {
        return Enumerable.Range(0, count).Select(i => round()).ToList();
    }

    /// <summary>
    /// Sums y scales, which the tests treat as line lengths.
    /// </summary>
    static float Length(IEnumerable<Line> lines)
    {
        return lines.Sum(line => line.transform.localScale.y);
    }

    [Fact]
    public void StartBringsUpEachManagerOnceWithDefaults()
    {
        MonoBehaviour[] managers = Managers();
        Assert.Equal(scene.objects.GetRange(0, 5), managers.Select(manager => manager.gameObject));

        // A second load leaves the first managers as Instance, and its own manager copies compare
        // equal to null.
        Scene second = Scene.Load();
        Assert.Equal(managers, Managers());
        Assert.All(second.objects.GetRange(0, 5), copy => Assert.True(copy == null));
        second.Unload();

        GameManager game = GameManager.Instance;
        // Defaults with no save file: level 5, first ship, not muted, Google Play never tried.
        Assert.Equal((5, ShipId.ship1, false, GooglePlayLoginStatus.NeverTried), (game.GetCurrentLevel(), game.CurrentShipId, game.IsMuted(), game.GetGooglePlayLoginStatus()));
        Assert.False(game.HasPickedOtherShip() || game.HasBrokenSpeedLine() || game.HasSurvivedCrashWithShield() || game.BoughtNoAds());
    }

    [Fact]
    public void EachChangeIsSavedAndComesBackAfterRestart()
    {
        // Each change comes just before a restart, so it must be saved when made: 3 plus 4 breaks
        // give 7, and one increment takes level 5 to 6.
        GameManager.Instance.AddToTotalBreaks(3);
        GameManager.Instance.AddToTotalBreaks(4);
        GameManager.Instance.IncrementLevel();
        Restart().RegisterMuteChange(true);
        Restart().SetCurrentShipId(ShipId.ship2);
        Restart().RegisterSpeedLineBreak();
        GameManager.Instance.RegisterShieldCrash();
        GameManager.Instance.RegisterGooglePlayLoginAttempt(GooglePlayLoginStatus.Succeeded);
        Restart();
        // Payment is allowed only for this purchase, so no-ads must come through the store's
        // ProcessPurchase.
        UnityPurchasing.takesPayment = true;
        InappManager.Instance.BuyNoAds();

        GameManager game = Restart();
        Assert.Equal((6, 7, true, ShipId.ship2, GooglePlayLoginStatus.Succeeded), (game.GetCurrentLevel(), game.GetTotalBreaks(), game.IsMuted(), game.CurrentShipId, game.GetGooglePlayLoginStatus()));
        Assert.True(game.BoughtNoAds() && game.HasPickedOtherShip() && game.HasBrokenSpeedLine() && game.HasSurvivedCrashWithShield());

        string save = Path.Combine(Application.persistentDataPath, "save.txt");
        // Drops the level line and turns the ship name into one that Enum.TryParse rejects. Those
        // two fall back to 5 and ship1 while the other keys still load.
        File.WriteAllLines(save, File.ReadAllLines(save).Where(line => !line.StartsWith("level=")).Select(line => line.Replace("ship2", "ship?")));
        game = Restart();
        Assert.Equal((5, ShipId.ship1, 7, true), (game.GetCurrentLevel(), game.CurrentShipId, game.GetTotalBreaks(), game.IsMuted()));
    }

    [Fact]
    public void PickingAnotherShipIsHeardAndEarnsTheAchievement()
    {
        GameManager game = GameManager.Instance;
        List<ShipId> heard = new List<ShipId>();
        game.shipChanged.AddListener(heard.Add);

        // Choosing the current ship still raises shipChanged, as heard shows, but earns no
        // achievement.
        game.SetCurrentShipId(ShipId.ship1);
        Assert.False(game.HasPickedOtherShip());
        Assert.Empty(Social.reportedProgress);

        game.SetCurrentShipId(ShipId.ship2);
        Assert.Equal(new[] { ShipId.ship1, ShipId.ship2 }, heard);
        Assert.Equal(ShipId.ship2, game.CurrentShipId);
        Assert.True(game.HasPickedOtherShip());
        Assert.Equal(100.0, Social.reportedProgress[AchievementsManager.pickedOtherShipId]);
    }

    [Fact]
    public void OnlyEarnedAchievementsArePosted()
    {
        GameManager.Instance.RegisterSpeedLineBreak();
        GameManager.Instance.RegisterShieldCrash();
        AchievementsManager.Instance.PostAchievements();

        // Only the two earned ids are reported, in the order PostAchievements checks them.
        Assert.Equal(new[] { AchievementsManager.brokenSpeedLineId, AchievementsManager.survivedCrashWithShieldId }, Social.reportedProgress.Keys);
    }

    [Fact]
    public void NoAdsIsBoughtOnlyWhenPaidAndCanBeRestored()
    {
        GameManager game = GameManager.Instance;
        // Ten level-ups and a late time meet the ad conditions checked in AdsWaitForLevelAndTime.
        for (int i = 0; i < 10; i++)
            game.IncrementLevel();
        Time.realtimeSinceStartup = 1000f;

        InappManager.Instance.BuyNoAds();
        Assert.False(game.BoughtNoAds());
        HeyzapManager.Instance.ShowAd();
        Assert.True(HZInterstitialAd.IsAvailable());

        UnityPurchasing.takesPayment = true;
        InappManager.Instance.BuyNoAds();
        // An ad was already fetched, so a showing would clear availability; its staying true means
        // no ad is shown after buying.
        HeyzapManager.Instance.ShowAd();
        Assert.True(HZInterstitialAd.IsAvailable());
        Assert.True(Restart().BoughtNoAds());

        // Without the save file the purchase is lost until Restore replays it from the store.
        File.Delete(Path.Combine(Application.persistentDataPath, "save.txt"));
        Assert.False(Restart().BoughtNoAds());
        InappManager.Instance.Restore();
        Assert.True(GameManager.Instance.BoughtNoAds());
    }

    [Fact]
    public void AdsWaitForLevelAndTime()
    {
        HeyzapManager ads = HeyzapManager.Instance;
        // At the starting level 5 no ad is fetched, however much time has passed.
        Time.realtimeSinceStartup = 1000f;
        ads.ShowAd();
        Assert.False(HZInterstitialAd.IsAvailable());

        for (int i = 0; i < 10; i++)
            GameManager.Instance.IncrementLevel();
        // With the level at 15, time 59 is too early and 61 is enough; the first allowed call
        // fetches and the next one shows.
        Time.realtimeSinceStartup = 59f;
        ads.ShowAd();
        Assert.False(HZInterstitialAd.IsAvailable());

        Time.realtimeSinceStartup = 61f;
        ads.ShowAd();
        Assert.True(HZInterstitialAd.IsAvailable());
        ads.ShowAd();
        Assert.False(HZInterstitialAd.IsAvailable());

        // After a showing, time 205 is still too early and 215 is late enough.
        Time.realtimeSinceStartup = 205f;
        ads.ShowAd();
        Assert.False(HZInterstitialAd.IsAvailable());
        Time.realtimeSinceStartup = 215f;
        ads.ShowAd();
        Assert.True(HZInterstitialAd.IsAvailable());
    }

    [Fact]
    public void TablesReadTheGreatestTargetNotAbove()
    {
        // Level 4 is below every target and reads 0.
        Assert.Equal(new[] { 0f, 1.00f, 1.15f, 1.45f }, new[] { 4, 5, 21, 200 }.Select(LevelValuesStdMode.timeScale.GetValue));
        // Expects 0 to 0, the range Lookup also gives below the first target.
        MinMax none = LevelValuesStdMode.allowedBreakDeathLength.GetRange(39);
        Assert.Equal((0f, 0f), (none.min, none.max));
        // A thousand draws check a never-true chance, an always-true chance and the bounds of a
        // range.
        for (int i = 0; i < 1000; i++)
        {
            Assert.False(LevelValuesStdMode.chanceOfSpeed.GetRandomBool(9));
            Assert.True(LevelValuesStdMode.chanceOfDoubleBreak.GetRandomBool(15));
            Assert.InRange(LevelValuesStdMode.lengthOfBreak.GetRandomValue(6), 200f, 350f);
        }
    }

    [Fact]
    public void BreaksFollowTheLevel()
    {
        // At level 5 a break run is plain breakers of 300 to 400 units, parented under gameWorld.
        Assert.All(Breaks(5), line =>
        {
            Assert.Equal(LineType.breaker, line.Type);
            Assert.InRange(line.transform.localScale.y, 300f, 400f);
            Assert.Same(scene.generator.gameWorld, line.transform.parent);
        });

        List<List<Line>> runs = Rounds(() => Breaks(15));
        Assert.Contains(runs, run => run[0].Type == LineType.doubleBreak);
        // A run is a double break exactly when its total length is at most 201.
        Assert.All(runs, run => Assert.Equal(Length(run) <= 201f, run[0].Type == LineType.doubleBreak));

        Predicate<List<Line>> isShield = run => run[0].Type == LineType.shield;
        // A score of 30 at level 35 rules out shields; at score 0 exactly one run is a single
        // 200-unit shield.
        Assert.DoesNotContain(Rounds(() => Breaks(35, 30)), isShield);
        runs = Rounds(() => Breaks(35));
        Assert.Equal(200f, Assert.Single(runs.Single(run => isShield(run))).transform.localScale.y);
        // After OnDeathOrLevelUp, shield runs appear again.
        scene.generator.OnDeathOrLevelUp();
        Assert.Contains(Rounds(() => Breaks(35)), isShield);
    }

    [Fact]
    public void WhatFollowsBreaksLeadsToTheNextBreak()
    {
        List<Line> breaks = Breaks(5);
        List<Line> bounces = scene.generator.Generate(5, 0, breaks, Game.GameState.Play);
        Assert.All(bounces, line => Assert.Equal(LineType.bounce, line.Type));
        // The bounce run is at least 200 long and goes past 600 by no more than its last line.
        Assert.InRange(Length(bounces), 200f, 600f + bounces.Last().transform.localScale.y);
        Assert.All(scene.generator.Generate(5, 0, bounces, Game.GameState.Play), line => Assert.Equal(LineType.breaker, line.Type));

        // Arms appear only in Play state.
        Assert.DoesNotContain(Rounds(() => Follow(25, Game.GameState.Menu)), run => run[0].Type == LineType.arm);
        List<List<Line>> armRuns = Rounds(() => Follow(25)).FindAll(run => run[0].Type == LineType.arm);
        Assert.NotEmpty(armRuns);
        for (int i = 0; i < armRuns.Count; i++)
        {
            // Successive arms face opposite ways, with y angles 180 apart.
            if (i > 0)
                Assert.Equal(180f, Math.Abs(armRuns[i][0].transform.rotation.eulerAngles.y - armRuns[i - 1][0].transform.rotation.eulerAngles.y));
            List<Line> deaths = armRuns[i].Skip(1).TakeWhile(line => line.Type == LineType.death).ToList();
            // The death lines after an arm stay under 260 units before their last line.
            Assert.InRange(Length(deaths) - deaths.Last().transform.localScale.y, 0f, 259.99f);
        }

        // Blinking death-bounce lines begin at level 20.
        Assert.DoesNotContain(Rounds(() => Follow(19)).SelectMany(run => run), line => line.Type == LineType.blinkDeathBounce);
        Assert.Contains(Rounds(() => Follow(20)).SelectMany(run => run), line => line.Type == LineType.blinkDeathBounce);
        // At level 35 a run can mix blinking and plain bounces; 400 rounds give that case room to
        // occur.
        Assert.Contains(Rounds(() => Follow(35), 400), run => run.Any(line => line.Type == LineType.blinkDeathBounce) && run.Any(line => line.Type == LineType.bounce));
        Assert.Equal(LineType.death, scene.generator.GetDeath().Type);
        Assert.Equal(1.10f, scene.generator.GetTimeScale(15));
    }

    [Fact]
    public void OnlyBreakableLinesBreakAndCuttingAnArmLeavesItsDebris()
    {
        // Reads every Line field of the theme by reflection, so a new prototype field is checked
        // too.
        IEnumerable<Line> prototypes = typeof(Theme).GetFields().Select(field => field.GetValue(scene.theme)).OfType<Line>();
        Assert.Equal(new[] { LineType.breaker, LineType.speed, LineType.doubleBreak, LineType.blinkBreakBounce, LineType.blinkBreakDeath, LineType.shield },
            prototypes.Where(line => line.Breakable()).Select(line => line.Type).OrderBy(type => type));

        Line arm = Rounds(() => Follow(50)).SelectMany(run => run).First(line => line.Type == LineType.arm);
        LineArm lineArm = arm.GetComponent<LineArm>();
        // Cutting the copy hides its own Arm child, not the prototype's. GetParts lists the debris
        // still attached to the copy, and start points at the copy's Start.
        arm.Cut();
        Assert.False(arm.transform.FindChild("Arm").gameObject.activeSelf);
        Assert.True(scene.theme.arm.transform.FindChild("Arm").gameObject.activeSelf);
        Assert.Equal(new[] { "Debris1", "Debris2", "Debris3" }, lineArm.GetParts().Select(part => part.gameObject.name));
        Assert.All(lineArm.GetParts(), part => Assert.True(part.gameObject.activeSelf && part.transform.parent == arm.transform));
        Assert.Same(arm.transform.FindChild("Start"), lineArm.start);
    }
}
