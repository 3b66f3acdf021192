// The start: does the host's part and no more. Points the data folder, sets the screen, fills the store's
// catalogue, launches the splash scene, presses Start and plays a run as a simple player, then prints the report
// and quits.
// Usage: dotnet run --project examples/Play [data folder] [--log]
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.Purchasing;

public static class Program
{
    const float Dt = 1 / 30f;

    public static int Main(string[] args)
    {
        string folder = args.FirstOrDefault(a => !a.StartsWith("--")) ?? Path.Combine(AppContext.BaseDirectory, "data");
        Application.persistentDataPath = Path.GetFullPath(folder);
        Debug.Enabled = args.Contains("--log");
        Screen.width = 1080;
        Screen.height = 1920;
        StoreCatalogue.Prices["gold1"] = "0.99 USD";
        StoreCatalogue.Prices["gold2"] = "4.99 USD";
        StoreCatalogue.Prices["gold3"] = "9.99 USD";
        StoreCatalogue.Prices["noads"] = "2.99 USD";
        string[] hints = { "LaneTut", "BoostTut", "DronePointerTut", "DroneTut", "EventTut", "NextZoneTut", "PreShopTut", "ShopTut" };
        string seenBefore = string.Join(", ", hints.Where(h => PlayerPrefs.GetInt(h) == 1));

        GameScene.Launch();
        for (int i = 0; i < 300 && Engine.sceneIndex != 1; i++) Engine.Frame(Dt);
        Engine.Frame(Dt);
        var player = PlayerScript.instance.playerData;
        Console.WriteLine("Data folder: " + Application.persistentDataPath);
        Console.WriteLine($"Game scene after {Time.realtimeSinceStartup:F2} s; rank {player.rank}, coins {player.currency}, best {player.highScore}, hints seen before: {(seenBefore == "" ? "none" : seenBefore)}");
        Console.WriteLine("Store prices: " + IAPManager.instance.gold1Text.text + " / " + IAPManager.instance.gold2Text.text + " / " + IAPManager.instance.gold3Text.text);

        GameScene.PressStart();
        GameManager gm = GameManager.instance;
        float played = 0, nextTap = 1;
        while (played < 600 && UiManager.instance.currentUI != UiManager.UIState.RunReport)
        {
            Engine.Frame(Dt);
            played += Dt;
            if (GameScene.KeepPlaying.activeSelf) gm.ShowRunReport();
            if (GameScene.ContinueButton.activeSelf) gm.ForceRunReport();
            // Taps while the run goes on, and while a hint holds play frozen until a click.
            if (played >= nextTap && (gm.GameRunning || Time.timeScale == 0))
            {
                nextTap = played + 1;
                LaneScript lane = gm.lanes.FirstOrDefault(l => l.vehicleList.Count > 0) ?? gm.lanes[0];
                DoubleTap(Camera.main.WorldToScreenPoint(new Vector3(lane.transform.position.x, -3, 0)));
            }
        }
        for (int i = 0; i < 60; i++) Engine.Frame(Dt);

        RunReport run = gm.currentRun;
        Console.WriteLine($"Played {played:F1} s: score {gm.score:F0}, cars through {run.totalCarsThisRun}, run coins {run.coinsCollected}, zone {gm.currentDifficulty + 1}");
        Console.WriteLine($"Run report: score {Text("Score")}, best {Text("Best")}, coins {Text("CoinAmount")}, tip \"{Text("Tip")}\"");
        Console.WriteLine($"Run stats: powerups {run.collectedPowerups}, events {run.triggeredEvents}, boosts {run.boostUsed}, lane stops {run.laneStopedWithCars}");
        Console.WriteLine($"Saved: rank {player.rank}, coins {player.currency}, best {player.highScore}, total cars {player.totalCars}");
        Console.WriteLine("Rank " + player.rank + " goals:");
        foreach (Goal g in RankScript.instance.ranks[player.rank - 1].goals) Console.WriteLine("  [" + (g.alreadyDone ? "x" : " ") + "] " + g.GetDescription());
        Console.WriteLine("Leaderboard posts: " + Social.scores.Count + ", achievements: " + string.Join(", ", Social.achievements.Keys));
        Engine.Quit();
        Firebase.Analytics.AnalyticsEvent quit = Firebase.Analytics.AnalyticsLog.Events.Last();
        Console.WriteLine("On quit: " + quit.Name + " " + quit.Parameter + "=" + quit.Value);
        Console.WriteLine("Script errors: " + Engine.Errors.Count);
        return Engine.Errors.Count == 0 ? 0 : 1;
    }

    static string Text(string name)
    {
        return GameScene.LoseScreen.GetComponentsInChildren<UnityEngine.UI.Text>().First(t => t.name == name).text;
    }

    static void DoubleTap(Vector3 screenPoint)
    {
        for (int i = 0; i < 2; i++)
        {
            Engine.Press(screenPoint);
            Engine.Frame(Dt);
            Engine.Release();
            Engine.Frame(Dt);
        }
    }
}
