using System.Linq;
using GoogleMobileAds.Api;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class ProgressTests : GameTest
{
    // ---- Jobs

    [Fact]
    public void ZoneThresholdsAfterTheCooldownBringTheNextZonePowerupThatSwitchesZone()
    {
        StartRun();
        PowerUpManager.instance.shieldActive = true;
        Gm.score = 1000;
        Gm.currentRun.totalCarsThisRun = 8;
        Until(() => Time.timeSinceLevelLoad >= 4.9f);
        Assert.DoesNotContain(Gm.garbageList, g => g != null && g.name.StartsWith("ZoneWarning"));

        Until(() => Gm.garbageList.Any(g => g != null && g.name.StartsWith("ZoneWarning")), 10);
        Frames(1.9f);
        Assert.Null(ZonePowerup());
        Frames(0.2f);
        PowerupScript powerup = ZonePowerup();
        Assert.Equal(PowerUpManager.instance.nextZoneVector3, powerup.transform.position);

        LaneWithCars().vehicleList[0].transform.position = powerup.transform.position;
        Until(() => Gm.currentDifficulty == 1, 5);
        Assert.Equal("Difficulty1", Gm.currentPreset.transform.parent.name);
        Assert.True(Gm.currentPreset.activeInHierarchy);
        Assert.Equal("Zone 2", Field<TMPro.TextMeshProUGUI>(Gm, "zoneTextObj").text);
    }

    [Fact]
    public void MetGoalsShowTheirTextAndAllMetRanksUpWithTheRewardThenTheReport()
    {
        StartRun();
        PowerUpManager.instance.shieldActive = true;
        Gm.score = 200;
        Until(() => Gm.score >= 300, 20);
        Assert.Equal("Reach 300 Total Score", Field<Text>(Gm, "objectiveDoneText").text);
        Until(() => Save.objective2, 20);
        Assert.Equal("Get 3 Vehicles to Escape in a Single Run", Field<Text>(Gm, "objectiveDoneText").text);

        Window.PopulateObjectives();
        Engine.Frame(Dt);
        AssertRows(RankScript.instance.ranks[0], true);

        Crash();
        int coins = Save.currency;
        Until(() => GameScene.ContinueButton.activeSelf, 5);
        Assert.Equal(2, Save.rank);
        Assert.Equal(coins + 50, Save.currency);
        Assert.False(Save.objective1 || Save.objective2);
        Assert.Equal(0, Save.totalCars);
        AssertRows(RankScript.instance.ranks[1], false);
        Assert.NotEqual(UiManager.UIState.RunReport, UiManager.instance.currentUI);

        Gm.ForceRunReport();
        Assert.Equal(UiManager.UIState.RunReport, UiManager.instance.currentUI);
        Assert.False(GameScene.ContinueButton.activeSelf);
    }

    [Fact]
    public void RunReportShowsTheResultsAndRetryOrExitEndTheRunWithAnInterstitialOnlyAfter180s()
    {
        StartRun();
        Save.rank = 4;
        Save.scoreMultiplier = 2;
        Save.coinMultiplier = 3;
        Gm.score = 700;
        Gm.currentRun.coinsCollected = 4;
        Crash();
        float score = Gm.currentRun.score * 2;
        Until(() => UiManager.instance.currentUI == UiManager.UIState.RunReport, 1);
        Frames(0.5f);
        Assert.InRange(int.Parse(Label("CoinAmount").text), 1, 11);
        Frames(0.6f);
        Assert.Equal(score.ToString("F0"), Label("Score").text);
        Assert.Equal(score.ToString(), Label("Best").text);
        Assert.Equal("12", Label("CoinAmount").text);
        Assert.Contains(Label("Tip").text, Field<string[]>(GameScene.LoseScreen, "tips"));
        Assert.Contains(Social.scores, s => s.score == (long)score);
        Assert.Equal(score, ES2.Load<SaveData>("playerData.es2").highScore);

        InterstitialAd ad = Field<InterstitialAd>(AdmobService.instance, "InterstitialAd");
        BannerView banner = Field<BannerView>(AdmobService.instance, "bannerView");
        Assert.True(banner.IsShown);
        Gm.RunEnd(true);
        UiManager.instance.OpenUi((int)UiManager.UIState.Game);
        Assert.True(Gm.GameRunning);
        Assert.False(banner.IsShown);
        Assert.Equal(0, Gm.score);
        Assert.Equal(0, Gm.currentRun.coinsCollected);
        Gm.score = 300;
        Gm.currentRun.coinsCollected = 2;
        Crash();
        float second = Gm.currentRun.score * 2;
        Until(() => UiManager.instance.currentUI == UiManager.UIState.RunReport, 1);
        Frames(1.1f);
        Assert.Equal(second.ToString("F0"), Label("Score").text);
        Assert.Equal(score.ToString(), Label("Best").text);
        Assert.Equal("6", Label("CoinAmount").text);
        Assert.True(banner.IsShown);
        Assert.Equal(0, ad.ShownCount);
        while (Time.timeSinceLevelLoad < 180) Engine.Frame(10);
        Gm.RunEnd(false);
        Assert.False(Gm.GameRunning);
        Assert.Equal(1, ad.ShownCount);
    }

    [Fact]
    public void RewardedAdsKeepPlayingOnceAfterACountdownAndDoubleTheRunCoins()
    {
        StartRun();
        Save.rank = 4;
        Gm.score = 2000;
        Crash();
        Assert.True(GameScene.KeepPlaying.activeSelf);
        AdmobService.instance.ShowRewardAd(1);
        Engine.Frame(Dt);
        Text counter = Field<Text>(Gm, "unpauseCounter");
        Assert.Equal("3", counter.text);
        Assert.Equal(0, Time.timeScale);
        Assert.False(RewardBasedVideoAd.Instance.IsLoaded());
        Frames(1);
        Assert.Equal("2", counter.text);
        Frames(2.1f);
        Assert.Equal(1, Time.timeScale);
        Assert.True(Gm.GameRunning && !Gm.IsPaused);
        Frames(1);
        Assert.True(RewardBasedVideoAd.Instance.IsLoaded());

        Gm.currentRun.coinsCollected = 7;
        Crash();
        Assert.False(GameScene.KeepPlaying.activeSelf);
        Until(() => UiManager.instance.currentUI == UiManager.UIState.RunReport, 1);
        int coins = Save.currency;
        AdmobService.instance.ShowRewardAd(2);
        Engine.Frame(Dt);
        Assert.Equal(coins + 7, Save.currency);
        Assert.False(GameScene.LoseScreen.doubleCoinsBtnGo.activeSelf);
        Assert.True(RewardBasedVideoAd.Instance.IsLoaded());
    }

    [Fact]
    public void PauseFreezesPlayAndShowsObjectivesUntilTheUnpauseCountdownEnds()
    {
        StartRun();
        PowerUpManager.instance.shieldActive = true;
        Transform car = LaneWithCars().vehicleList[0].transform;
        Gm.Pause();
        Vector3 at = car.position;
        float runTime = Gm.timeSinceRunStart;
        Frames(1);
        Assert.Equal(at, car.position);
        Assert.Equal(runTime, Gm.timeSinceRunStart);
        Assert.Equal(UiManager.UIState.Pause, UiManager.instance.currentUI);
        Assert.True(Window.GetComponent<Animator>().GetBool("ObjectiveState"));

        Gm.UnPause();
        Text counter = Field<Text>(Gm, "unpauseCounter");
        Assert.Equal("3", counter.text);
        Frames(1);
        Assert.Equal("2", counter.text);
        Assert.Equal(at, car.position);
        Frames(2.1f);
        Assert.Equal(UiManager.UIState.Game, UiManager.instance.currentUI);
        Assert.False(Gm.IsPaused || Window.GetComponent<Animator>().GetBool("ObjectiveState"));
        Frames(0.5f);
        Assert.NotEqual(at, car.position);
    }

    [Fact]
    public void MusicIsTheMainThemeAtLaunchTheLoseClipAtGameEndAndTheThemeOnRetry()
    {
        StartRun();
        Save.rank = 4;
        AudioSource music = Find<MusicManager>("MusicManager").GetComponent<AudioSource>();
        Assert.Equal("MainTheme", music.clip.name);
        Crash();
        Until(() => UiManager.instance.currentUI == UiManager.UIState.RunReport, 1);
        Assert.Equal("LoseScreen", music.clip.name);
        Assert.True(music.isPlaying);
        Gm.RunEnd(true);
        UiManager.instance.OpenUi((int)UiManager.UIState.Game);
        Assert.Equal("MainTheme", music.clip.name);
        Assert.True(music.isPlaying);
    }

    [Fact]
    public void NewBestAndEarnedAchievementsReachThePlatform()
    {
        StartRun();
        Save.rank = 4;
        Crash();
        RunReport run = Gm.currentRun;
        Gm.score = 50000;
        run.coinsCollected = 50;
        run.collectedPowerups = 10;
        run.triggeredEvents = 5;
        run.laneStopedWithCars = 5;
        run.boostUsed = 5;
        Until(() => UiManager.instance.currentUI == UiManager.UIState.RunReport, 1);
        Assert.Contains(Social.scores, s => s.score == 50000);
        string[] ids = { "SCORE_10000", "SCORE_20000", "SCORE_30000", "SCORE_50000", "COINS_50", "POWERUPS_10", "EVENTS_5", "LANE_STOPS_5", "BOOST_5" };
        Assert.Equal(ids.Select(id => "ACHIEVEMENT_" + id + "_ID").OrderBy(k => k), Social.achievements.Keys.OrderBy(k => k));
        Assert.All(Social.achievements.Values, v => Assert.Equal(100, v));
    }

    // ---- Rules

    [Theory]
    [InlineData(Goal.ObjectiveType.ReachScore, "Reach 3 Total Score", "Reach 1 Total Score")]
    [InlineData(Goal.ObjectiveType.ReachZone, "Reach  Zone 3", "Reach  Zone 1")]
    [InlineData(Goal.ObjectiveType.CollectTotalCoins, "Collect 3 Coins", "Collect 1 Coin")]
    [InlineData(Goal.ObjectiveType.CollectCoinsInRun, "Collect 3 Coins in a Single Run", "Collect 1 Coin in a Single Run")]
    [InlineData(Goal.ObjectiveType.SurviveTotalEvents, "Survive 3 Dangers", "Survive 1 Danger")]
    [InlineData(Goal.ObjectiveType.SurviveEventsInRun, "Survive 3 Dangers in a Single Run", "Survive 1 Danger in a Single Run")]
    [InlineData(Goal.ObjectiveType.PassCarsInRun, "Get 3 Vehicles to Escape in a Single Run", "Get 1 Vehicles to Escape in a Single Run")]
    [InlineData(Goal.ObjectiveType.PassCarsTotal, "Get 3 Vehicles to Escape", "Get 1 Vehicles to Escape")]
    [InlineData(Goal.ObjectiveType.CollectPowerupsTotal, "Collect 3 Power-Ups", "Collect 1 Power-Up")]
    [InlineData(Goal.ObjectiveType.CollectPowerupsInRun, "Collect 3 Power-Ups in a Single Run", "Collect 1 Power-Up in a Single Run")]
    [InlineData(Goal.ObjectiveType.CollectScoreInZone, "Earn 3 Score in zone 3", "Earn 1 Score in zone 3")]
    [InlineData(Goal.ObjectiveType.ReachZoneWithoutBoosting, "Reach Zone 3 Without boosting", "Reach Zone 1 Without boosting")]
    [InlineData(Goal.ObjectiveType.CompleteZoneWithoutBoosting, "Don’t Boost in Zone 3", "Don’t Boost in Zone 3")]
    public void EachGoalIsMetAtItsTargetAndDescribesItself(Goal.ObjectiveType type, string plural, string singular)
    {
        Launch();
        var goal = new Goal(type) { target = 3, zone = 3 };
        Measure(type, 2);
        Assert.False(goal.IsAchieved());
        Measure(type, 3);
        Assert.True(goal.IsAchieved());
        Assert.Equal(plural, goal.GetDescription());
        Assert.Equal(plural, Field<Text>(Gm, "objectiveDoneText").text);
        Assert.Equal(singular, new Goal(type) { target = 1, zone = 3 }.GetDescription());
    }

    [Fact]
    public void ABoostBlocksTheNoBoostReachGoalForTheRunButTheNoBoostZoneGoalOnlyInItsZone()
    {
        StartRun();
        PowerUpManager.instance.shieldActive = true;
        LaneScript lane = LaneWithCars();
        Tap(lane);
        Tap(lane);
        Until(() => Gm.currentRun.didBoostInZone, 1);
        var inZone = new Goal(Goal.ObjectiveType.CompleteZoneWithoutBoosting) { zone = 1 };
        Assert.False(inZone.IsAchieved());

        Gm.NextDifficulty(LaneWithCars().vehicleList[0].gameObject);
        Until(() => Gm.currentDifficulty == 1, 5);
        Assert.False(Gm.currentRun.didBoostInZone);
        Assert.True(new Goal(Goal.ObjectiveType.CompleteZoneWithoutBoosting) { zone = 2 }.IsAchieved());
        Assert.False(new Goal(Goal.ObjectiveType.ReachZoneWithoutBoosting) { target = 2 }.IsAchieved());
    }

    [Theory]
    [InlineData(Rank.RewardType.None)]
    [InlineData(Rank.RewardType.Coins)]
    [InlineData(Rank.RewardType.CoinMultiplier)]
    [InlineData(Rank.RewardType.ScoreMultiplier)]
    [InlineData(Rank.RewardType.UnlockCar)]
    public void RankUpGivesTheRewardOfTheRankJustCompleted(Rank.RewardType type)
    {
        Launch();
        Rank rank = RankScript.instance.ranks[0];
        rank.rewardType = type;
        rank.amount = 3;
        rank.itemNum = 2;
        int coins = Save.currency;
        Gm.RankUp(1);
        Assert.Equal(2, Save.rank);
        Assert.Equal(type == Rank.RewardType.Coins ? coins + 3 : coins, Save.currency);
        Assert.Equal(type == Rank.RewardType.CoinMultiplier ? 3 : 1, Save.coinMultiplier);
        Assert.Equal(type == Rank.RewardType.ScoreMultiplier ? 3 : 1, Save.scoreMultiplier);
        Assert.Equal(type == Rank.RewardType.UnlockCar, PowerUpManager.instance.CheckIfCarOwned(2));
    }

    [Fact]
    public void ZonesPastTheLastDifficultyReadAndRaiseItsThresholdsUntilRunEnd()
    {
        StartRun();
        PowerUpManager.instance.shieldActive = true;
        Gm.currentDifficulty = 1;
        Gm.NextDifficulty(LaneWithCars().vehicleList[0].gameObject);
        Until(() => Gm.currentDifficulty == 2, 5);
        DifficultySetting last = Gm.difficultys[1];
        Assert.Equal((18 + 70, 3000 + 10000f), (last.carThreshold, last.scoreThreshold));
        Assert.Equal(last.presetContainer, Gm.currentPreset.transform.parent.gameObject);
        Assert.Equal("Zone 3", Field<TMPro.TextMeshProUGUI>(Gm, "zoneTextObj").text);

        Gm.score = 3000 + 10000;
        Gm.currentRun.totalCarsThisRun = 18 + 70;
        PowerupScript powerup = null;
        Until(() => (powerup = ZonePowerup()) != null, 20);
        VehicleScript car = null;
        Until(() => (car = Object.FindObjectOfType<VehicleScript>()) != null);
        car.transform.position = powerup.transform.position;
        Until(() => Gm.currentDifficulty == 3, 5);
        Assert.Equal((18 + 140, 3000 + 20000f), (last.carThreshold, last.scoreThreshold));
        Assert.Equal("Zone 4", Field<TMPro.TextMeshProUGUI>(Gm, "zoneTextObj").text);

        Gm.RunEnd(false);
        Assert.Equal((18, 3000f), (Gm.difficultys[1].carThreshold, Gm.difficultys[1].scoreThreshold));
    }

    // ---- Helpers

    static ObjectiveWindowScript Window { get { return Find<ObjectiveWindowScript>("ObjectiveWindow"); } }

    static PowerupScript ZonePowerup()
    {
        return Object.FindObjectsOfType<PowerupScript>().FirstOrDefault(p => p.powerupType == PowerupScript.Powerup.NextZone);
    }

    static Text Label(string name)
    {
        return GameScene.LoseScreen.GetComponentsInChildren<Text>().First(t => t.name == name);
    }

    /// <summary>Moves a drone onto a car of the other colour, with the shield off.</summary>
    static void Crash()
    {
        ObstacleScript drone = null;
        VehicleScript car = null;
        Engine.Frame(Dt);
        Until(() => (drone = Object.FindObjectsOfType<ObstacleScript>().FirstOrDefault(d => d.color != ObstacleScript.ColorEnum.NONE)) != null
                    && (car = Object.FindObjectsOfType<VehicleScript>().FirstOrDefault(c => c.colorEnum != ObstacleScript.ColorEnum.NONE && c.colorEnum != drone.color)) != null, 10);
        PowerUpManager.instance.shieldActive = false;
        drone.transform.position = car.transform.position;
        Engine.Frame(Dt);
        Assert.False(Gm.GameRunning);
    }

    static void AssertRows(Rank rank, bool done)
    {
        Transform rows = Window.objectiveContainer.transform;
        Assert.Equal(rank.goals.Select(g => g.GetDescription()), Enumerable.Range(0, rows.childCount).Select(i => rows.GetChild(i).GetComponentInChildren<Text>().text));
        for (int i = 0; i < rows.childCount; i++) Assert.Equal(done, rows.GetChild(i).GetChild(0).Find("IsDone").gameObject.activeSelf);
    }

    /// <summary>Puts the measure a goal of this type checks at n (zone goals: zone n).</summary>
    static void Measure(Goal.ObjectiveType type, int n)
    {
        RunReport run = Gm.currentRun;
        SaveData save = Save;
        switch (type)
        {
            case Goal.ObjectiveType.ReachScore: Gm.score = n; break;
            case Goal.ObjectiveType.CollectTotalCoins: save.totalCoinsCollected = n; break;
            case Goal.ObjectiveType.CollectCoinsInRun: run.coinsCollected = n; break;
            case Goal.ObjectiveType.SurviveTotalEvents: save.survivedTotalEvents = n - 1; run.triggeredEvents = 1; break;
            case Goal.ObjectiveType.SurviveEventsInRun: run.triggeredEvents = n; break;
            case Goal.ObjectiveType.PassCarsInRun: run.totalCarsThisRun = n; break;
            case Goal.ObjectiveType.PassCarsTotal: save.totalCars = n - 1; run.totalCarsThisRun = 1; break;
            case Goal.ObjectiveType.CollectPowerupsTotal: save.powerupsCollected = n - 1; run.collectedPowerups = 1; break;
            case Goal.ObjectiveType.CollectPowerupsInRun: run.collectedPowerups = n; break;
            case Goal.ObjectiveType.CollectScoreInZone: run.collectedInZone = n; Gm.currentDifficulty = 2; break;
            default: Gm.currentDifficulty = n - 1; break;
        }
    }
}
