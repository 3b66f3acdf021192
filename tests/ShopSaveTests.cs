/*
 * Tests everything around a run: shop unlocks, upgrades and car purchases with their prices and
 * level meters, and the store's payment gate. It also covers saving and loading through EasySave
 * files, first-run hints, weather changes, analytics logging and a group of small scene
 * components. Tests begin with Launch or OpenShop, call public game methods directly, and read
 * results back from Save, the powerup table, saved files and UI children found by name. The
 * helpers at the bottom wrap these lookups, such as an item's button label or how many level
 * blocks are lit.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Firebase.Analytics;
using GoogleMobileAds.Api;
using UnityEngine;
using UnityEngine.PostProcessing;
using UnityEngine.Purchasing;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class ShopSaveTests : GameTest
{
    [Fact]
    public void ShopUnlocksUpgradesAndBuysCarsThatJoinTheLanesAndAreSaved()
    {
        OpenShop(200);
        Assert.True(Gm.shopIsOpen);
        // The shield unlocks for 10. The locked car's buy label names the rank it needs, and its
        // button is disabled.
        Assert.Equal("10", Label(GameScene.ShieldItem, "Unlock"));
        Assert.Equal("Unlocked at rank 2", Label(GameScene.LockedCarItem, "Buy"));
        Assert.False(Buy(GameScene.LockedCarItem).interactable);

        GameScene.ShieldItem.UnlockPowerup();
        GameScene.MultiplierItem.BuyPowerupUpgrade();
        GameScene.CarItem.BuyCar();

        // 200 − 10 for the shield unlock − 10 for the first multiplier level − 50 for the car =
        // 130, the currency later read from the save file.
        Assert.Equal(200 - 10 - 10 - 50, Save.currency);
        Assert.True(Power(1).available);
        Assert.Equal(1, Power(3).lvl);
        // Lit blocks show the level plus one for the multiplier (level 1 → 2), and 1 for the
        // unlocked shield and for the owned car.
        Assert.Equal(new[] { 1, 2, 1 }, new[] { Lit(GameScene.ShieldItem), Lit(GameScene.MultiplierItem), Lit(GameScene.CarItem) });
        Assert.Equal("20", Label(GameScene.MultiplierItem, "Buy"));
        // Closing and reopening the shop refreshes the car's label to Owned.
        UiManager.instance.OpenUi(0);
        UiManager.instance.OpenUi(1);
        Assert.Equal("Owned", Label(GameScene.CarItem, "Buy"));
        SaveData saved = ES2.Load<SaveData>("playerData.es2");
        Assert.Equal(130, saved.currency);
        Assert.Equal(new[] { 2 }, saved.carList);
        Assert.Equal(new[] { true, true, true }, saved.powerupBool);
        // powerupSave holds levels by position; the multiplier, id 3, sits second at level 1.
        Assert.Equal(new[] { 0, 1, 0 }, saved.powerupSave);

        // On the next start, every lane's car list includes the bought truck's prefab.
        GameScene.PressStart();
        GameObject truck = PowerUpManager.instance.GetCarById(2).carPrefab;
        Assert.All(Gm.lanes, l => Assert.Contains(truck, l.carList));
    }

    [Fact]
    public void ShopChargesLevelPricesStopsAtLevelFiveAndChangesNothingWithoutCoins()
    {
        // With only 5 coins every purchase fails and nothing changes; the multiplier still shows 1
        // lit block at level 0.
        OpenShop(5);
        GameScene.ShieldItem.UnlockPowerup();
        GameScene.MultiplierItem.BuyPowerupUpgrade();
        GameScene.CarItem.BuyCar();
        Assert.Equal(5, Save.currency);
        Assert.False(Power(1).available);
        Assert.Equal(0, Power(3).lvl);
        Assert.Empty(Save.carList);
        Assert.Equal(new[] { 0, 1, 0 }, new[] { Lit(GameScene.ShieldItem), Lit(GameScene.MultiplierItem), Lit(GameScene.CarItem) });

        Save.currency = 1000;
        // Seven upgrade attempts stop at level 5 and charge 10 × level for levels 1 to 5, which is
        // 150. The second car purchase is refused, so 1000 − 150 − 50 = 800.
        for (int i = 0; i < 7; i++) GameScene.MultiplierItem.BuyPowerupUpgrade();
        GameScene.CarItem.BuyCar();
        GameScene.CarItem.BuyCar();
        Assert.Equal(5, Power(3).lvl);
        Assert.Equal(1000 - (10 + 20 + 30 + 40 + 50) - 50, Save.currency);
        Assert.Equal(6, Lit(GameScene.MultiplierItem));
        Assert.Equal(new[] { 2 }, Save.carList);
        Assert.Equal(5, ES2.Load<SaveData>("playerData.es2").powerupSave[1]);
    }

    [Fact]
    public void StoreSellsOnlyWhenPaidThenGoldAddsCoinsAndNoAdsDropsTheBanner()
    {
        SkipTutorials();
        Launch();
        IAPManager iap = IAPManager.instance;
        // Each price label shows the catalogue's price text for its product.
        Assert.Equal(new[] { "gold1 price", "gold2 price", "gold3 price" }, new[] { iap.gold1Text.text, iap.gold2Text.text, iap.gold3Text.text });
        int coins = Save.currency;
        // Before payment is enabled, all four purchases are attempted but grant nothing, and the
        // banner stays.
        iap.BuyGold1();
        iap.BuyGold2();
        iap.BuyGold3();
        iap.BuyNoAds();
        Assert.Equal(new[] { "gold1", "gold2", "gold3", "noads" }, StoreCatalogue.AttemptedPurchases);
        Assert.Equal(coins, Save.currency);
        Assert.False(Save.removeAds);
        BannerView banner = Field<BannerView>(AdmobService.instance, "bannerView");
        Assert.False(banner.IsDestroyed);

        // Once paid, gold2 adds 500 coins, and no-ads sets the flag and destroys the banner; both
        // are written to the save file.
        StoreCatalogue.PayForTest();
        iap.BuyGold2();
        iap.BuyNoAds();
        Assert.Equal(coins + 500, Save.currency);
        Assert.True(Save.removeAds);
        Assert.True(banner.IsDestroyed);
        SaveData saved = ES2.Load<SaveData>("playerData.es2");
        Assert.Equal(coins + 500, saved.currency);
        Assert.True(saved.removeAds);
    }

    [Fact]
    public void StoreWithoutCatalogueOrWithoutAProductSellsNothing()
    {
        // With gold2 missing, its price label is empty and buying it is not attempted, so only
        // gold1 is recorded and currency stays at 100.
        StoreCatalogue.Prices.Remove("gold2");
        SkipTutorials();
        Launch();
        Assert.Equal("", IAPManager.instance.gold2Text.text);
        StoreCatalogue.PayForTest();
        IAPManager.instance.BuyGold2();
        IAPManager.instance.BuyGold1();
        Assert.Equal(new[] { "gold1" }, StoreCatalogue.AttemptedPurchases);
        Assert.Equal(100, Save.currency);

        // After a reset with an empty catalogue, no purchase is attempted at all.
        Engine.Reset();
        StoreCatalogue.Clear();
        StoreCatalogue.PayForTest();
        Launch();
        IAPManager.instance.BuyGold1();
        Assert.Empty(StoreCatalogue.AttemptedPurchases);
        Assert.Equal(100, Save.currency);
    }

    [Fact]
    public void SavedProgressComesBackOnTheNextLaunch()
    {
        SkipTutorials();
        Launch();
        string folder = Application.persistentDataPath;
        Save.currency = 77;
        Save.highScore = 1234;
        Save.carList.Add(2);
        Power(1).available = true;
        Power(3).lvl = 2;
        // UiManager.Save writes the values. Restoring persistentDataPath after Reset points the
        // next Launch at the same files.
        UiManager.instance.Save();

        Engine.Reset();
        Application.persistentDataPath = folder;
        Launch();
        Assert.Equal(77, Save.currency);
        Assert.Equal(1234, Save.highScore);
        Assert.Equal(new[] { 2 }, Save.carList);
        Assert.True(Power(1).available);
        Assert.Equal(2, Power(3).lvl);
        UiManager.instance.OpenUi(1);
        Engine.Frame(Dt);
        // The unlocked shield shows 1 lit block and the multiplier at level 2 shows 3.
        Assert.Equal(new[] { 1, 3 }, new[] { Lit(GameScene.ShieldItem), Lit(GameScene.MultiplierItem) });
        Assert.Equal("Owned", Label(GameScene.CarItem, "Buy"));
    }

    [Fact]
    public void SaveDataAndAudioClipRoundTripEveryFieldThroughEasySave()
    {
        var data = new SaveData
        {
            rank = 3, objective1 = true, objective2 = true, objective3 = true, coinMultiplier = 1.5f, scoreMultiplier = 1.2f,
            highScore = 999, currency = 42, totalCoinsCollected = 7, totalCars = 8, survivedTotalEvents = 9, powerupsCollected = 10,
            maxZoneReached = 2, powerupSave = { 1, 2 }, powerupBool = { true, false }, carList = { 2, 1 }, unlockedCars = 3, removeAds = true
        };
        ES2.Save(data, "data.es2");
        SaveData back = ES2.Load<SaveData>("data.es2");
        foreach (FieldInfo f in typeof(SaveData).GetFields())
        {
            // Every field must differ from a new SaveData's default, so the round trip cannot pass
            // on default values alone.
            Assert.NotEqual(f.GetValue(new SaveData()), f.GetValue(data));
            Assert.Equal(f.GetValue(data), f.GetValue(back));
        }

        // 3 samples per channel on 2 channels at 22050 Hz make six floats, which must read back
        // exactly.
        AudioClip clip = AudioClip.Create("Horn", 3, 2, 22050, false);
        float[] samples = { 0.1f, -0.2f, 0.3f, -0.4f, 0.5f, -0.6f };
        clip.SetData(samples, 0);
        ES2.Save(clip, "clip.es2");
        AudioClip read = ES2.Load<AudioClip>("clip.es2");
        Assert.Equal(("Horn", 2, 22050, 3), (read.name, read.channels, read.frequency, read.samples));
        float[] readSamples = new float[6];
        read.GetData(readSamples, 0);
        Assert.Equal(samples, readSamples);
    }

    [Fact]
    public void FirstRunLaneHintFreezesPlayUntilAClickThenBoostHintWaitsForABoost()
    {
        // No SkipTutorials here, so the hints begin unseen.
        Launch();
        GameScene.PressStart();
        Until(() => Hint("laneTut").activeSelf, 10);
        Assert.True(UnityEngine.Object.FindObjectOfType<VehicleScript>().transform.position.y > -3);
        // The lane hint first slows time to 0.05 while a car is above y −3, then stops it; a click
        // resumes time at 1.
        Assert.Equal(0.05f, Time.timeScale);
        Until(() => Time.timeScale == 0, 5);
        Click();
        Assert.False(Hint("laneTut").activeSelf);
        Assert.Equal(1, Time.timeScale);

        Until(() => Hint("boostTut").activeSelf, 10);
        Until(() => Time.timeScale == 0, 5);
        Click();
        // A click does not close the boost hint; only a double tap on a lane with a car does. Both
        // hints are then stored as done in PlayerPrefs.
        Assert.True(Hint("boostTut").activeSelf);
        LaneScript lane = Gm.lanes.First(l => l.vehicleList.Count > 0);
        Tap(lane);
        Tap(lane);
        Assert.False(Hint("boostTut").activeSelf);
        Assert.Equal(1, Time.timeScale);
        Assert.Equal((1, 1), (PlayerPrefs.GetInt("LaneTut"), PlayerPrefs.GetInt("BoostTut")));
    }

    [Fact]
    public void PreShopHintOnTheLoseScreenLeadsToTheShopHintUntilPowerupOneIsBought()
    {
        // With the first six hints marked done, the pre-shop hint is expected on the run report.
        foreach (string hint in Hints.Take(6)) PlayerPrefs.SetInt(hint, 1);
        Launch();
        GameScene.PressStart();
        Save.currency = 50;
        Gm.ShowRunReport();
        Assert.True(Hint("preShopTut").activeSelf);
        // The first button in the tutorial's disable list is treated as the store button; it stays
        // disabled until powerup 1 is unlocked.
        Button store = Field<List<Button>>(TutorialManager.instance, "disableButtonList")[0];
        Assert.False(store.interactable);

        UiManager.instance.OpenUi(1);
        Engine.Frame(Dt);
        Assert.False(Hint("preShopTut").activeSelf);
        Assert.True(Hint("shopTut").activeSelf);
        GameScene.ShieldItem.UnlockPowerup();
        Engine.Frame(Dt);
        Assert.False(Hint("shopTut").activeSelf);
        Assert.True(store.interactable);
    }

    [Fact]
    public void EachHintShowsOnceUntilResetTutorials()
    {
        // Only the first hint is left undone.
        foreach (string hint in Hints.Skip(1)) PlayerPrefs.SetInt(hint, 1);
        Launch();
        GameScene.PressStart();
        Until(() => Hint("laneTut").activeSelf, 10);
        Click();
        // Once clicked away, the lane hint stays hidden after a run end and 3 s, and time runs
        // normally.
        Gm.RunEnd(true);
        Frames(3);
        Assert.False(Hint("laneTut").activeSelf);
        Assert.Equal(1, Time.timeScale);

        Gm.RunEnd(true);
        Engine.Frame(Dt);
        // ResetTutorials sets every hint key to 0, and the lane hint then shows again.
        TutorialManager.instance.ResetTutorials();
        Assert.All(Hints, h => Assert.Equal(0, PlayerPrefs.GetInt(h)));
        Until(() => Hint("laneTut").activeSelf, 10);
    }

    [Fact]
    public void RunStartDrawsAWeatherThatFadesInAndIsReplacedAfterItsDuration()
    {
        SkipTutorials();
        Launch();
        WeatherManager weather = WeatherManager.instance;
        // A 2 s weather duration makes the replacement happen within the wait.
        weather.weatherDuration = 2;
        GameScene.PressStart();
        WeatherModifier first = weather.currentWeather;
        Assert.NotNull(first.weatherGo);
        Frames(0.5f);
        // The weather fades in to about half alpha at 0.5 s and above 0.9 by 1.1 s; after
        // replacement the old one fades out as the new one fades in.
        Assert.InRange(Alpha(first), 0.4f, 0.6f);
        Frames(0.6f);
        Assert.True(Alpha(first) > 0.9f);

        Until(() => weather.currentWeather != first, 10);
        Frames(1.1f);
        Assert.True(Alpha(first) < 0.1f);
        Assert.True(Alpha(weather.currentWeather) > 0.9f);
    }

    [Fact]
    public void AnalyticsButtonsAndGameCallsReachTheLogWithNameParameterAndValue()
    {
        OpenShop(50);
        // Clearing the log drops the entries written by launch and opening the shop.
        AnalyticsLog.Clear();
        AnalyticsManager analytics = AnalyticsManager.instance;
        // These four calls log their own name as both event and parameter with the value "True",
        // and the shield unlock logs Item_Unlocked with its name.
        analytics.Retry();
        analytics.GameStart();
        analytics.EnteredOptions();
        analytics.EnteredShop();
        GameScene.ShieldItem.UnlockPowerup();
        Assert.Equal(new[]
        {
            new AnalyticsEvent("Retry", "Retry", "True"), new AnalyticsEvent("GameStart", "GameStart", "True"),
            new AnalyticsEvent("EnteredOptions", "EnteredOptions", "True"), new AnalyticsEvent("EnteredShop", "EnteredShop", "True"),
            new AnalyticsEvent("Item_Unlocked", "Item_Name", "Shield")
        }, AnalyticsLog.Events);

        GameScene.PressStart();
        // Quitting logs the session's run count last, which is 1 after a single start.
        Engine.Quit();
        Assert.Equal(new AnalyticsEvent("Session_Runs", "Total_Runs", 1), AnalyticsLog.Events.Last());
    }

    [Fact]
    public void SmallPartsDoWhatTheirCodeSays()
    {
        // The screen height of 2340 drives the camera size checked below.
        Screen.height = 2340;
        Animator billboard = null;
        Camera cam = null;
        GameObject now = null, later = null, timed = null, helper = null;
        ParticleSystem[] systems = null;
        var gradient = new Gradient();
        // Scene 7 is built in code from only the components under test.
        Engine.RegisterScene(7, () =>
        {
            billboard = new GameObject("Billboard").AddComponent<Animator>();
            billboard.gameObject.AddComponent<BillboardScript>();
            var camGo = new GameObject("Camera") { tag = "MainCamera" };
            cam = camGo.AddComponent<Camera>();
            camGo.AddComponent<CameraHandler>();
            now = new GameObject("Now");
            now.AddComponent<DestroySelf>();
            later = new GameObject("Later");
            later.AddComponent<DestroySelf>();
            timed = new GameObject("Timed");
            timed.AddComponent<destroyMe>().deathtimer = 1;
            helper = new GameObject("Helper");
            helper.AddComponent<ObjectiveHelperScript>();
            systems = new[] { new GameObject("A").AddComponent<ParticleSystem>(), new GameObject("B").AddComponent<ParticleSystem>() };
            new GameObject("Colors").AddComponent<particleColorChanger>().colorChangeList = new[]
            {
                new particleColorChanger.colorChange { colored_ParticleSystem = systems, customer_Gradient = gradient }
            };
        });
        SceneManager.LoadScene(7);
        Engine.Frame(Dt);
        // 1387 / 100 / 2 = 6.935, checked to 3 decimal places.
        Assert.Equal(1387 / 100f / 2, cam.orthographicSize, 3);
        // Each listed particle system receives the same gradient object.
        Assert.All(systems, s => Assert.Same(gradient, s.lifetimeColor));
        now.GetComponent<DestroySelf>().DestroyNoDelay();
        later.GetComponent<DestroySelf>().DestroySelfDelay(1.5f);
        helper.GetComponent<ObjectiveHelperScript>().DestorySelf();
        Engine.Frame(Dt);
        // Objects destroyed at once are gone after one frame.
        Assert.False(now || helper);
        // The 1 s timer removes Timed between 0.9 and 1.1 s, and the 1.5 s delay removes Later by
        // 2.1 s. The billboard sets its "num" integer, in 0 to 3, between 1.1 and 2.1 s.
        Frames(0.9f);
        Assert.True(later && timed);
        Assert.False(billboard.ints.ContainsKey("num"));
        Frames(0.2f);
        Assert.False(timed);
        Assert.True(later);
        Frames(1.0f);
        Assert.False(later);
        Assert.True(billboard.ints.ContainsKey("num"));
        Assert.InRange(billboard.GetInteger("num"), 0, 3);
    }

    [Fact]
    public void WheelControllerSpinsOnArrowKeysAndSendsTheClampedMotionAmount()
    {
        Rigidbody body = null;
        // The material is shared with the blur renderer, so its _MotionAmount can be read here.
        Material material = new Material(Shader.Load("Wheel"));
        Engine.RegisterScene(7, () =>
        {
            var wheel = new GameObject("Wheel");
            body = wheel.AddComponent<Rigidbody>();
            var renderer = new GameObject("Blur").AddComponent<SpriteRenderer>();
            renderer.material = material;
            var controller = wheel.AddComponent<ExampleWheelController>();
            controller.acceleration = 300;
            controller.motionVectorRenderer = renderer;
        });
        SceneManager.LoadScene(7);
        int id = Shader.PropertyToID("_MotionAmount");
        Engine.SetKey(KeyCode.UpArrow, true);
        Engine.Frame(Dt);
        // After one frame with Up held, the maximum angular velocity is 100 and the motion amount
        // 0.1. A second later it holds at 0.25 with a spin of −100 on x, and Down drives it to
        // −0.25.
        Assert.Equal(100, body.maxAngularVelocity);
        Assert.Equal(0.1f, material.GetFloat(id), 4);
        Frames(1);
        Assert.Equal(0.25f, material.GetFloat(id));
        Assert.Equal(-100, body.angularVelocity.x, 3);
        Engine.SetKey(KeyCode.UpArrow, false);
        Engine.SetKey(KeyCode.DownArrow, true);
        Frames(1);
        Assert.Equal(-0.25f, material.GetFloat(id));
    }

    [Fact]
    public void MaterialFactoryCachesOneMaterialPerShaderFailsForMissingOnesAndDisposesThem()
    {
        Shader.Load("Hidden/Post FX/Bloom");
        var factory = new MaterialFactory();
        Material bloom = factory.Get("Hidden/Post FX/Bloom");
        // The same shader name returns the cached material, whose name is built from the shader's
        // last path part.
        Assert.Same(bloom, factory.Get("Hidden/Post FX/Bloom"));
        Assert.Equal("PostFX - Bloom", bloom.name);
        // A shader that was never loaded throws ArgumentException.
        Assert.Throws<ArgumentException>(() => factory.Get("Hidden/Post FX/Missing"));
        // After Dispose the cached material is destroyed, and the next Get creates a new one.
        factory.Dispose();
        Engine.Frame(Dt);
        Assert.False(bloom);
        Assert.NotSame(bloom, factory.Get("Hidden/Post FX/Bloom"));
    }

    static void OpenShop(int coins)
    {
        SkipTutorials();
        Launch();
        Save.currency = coins;
        UiManager.instance.OpenUi(1);
        // One frame lets the shop UI refresh after it opens.
        Engine.Frame(Dt);
    }

    static PowerupInfo Power(int id)
    {
        return PowerUpManager.instance.GetPowerupById(id);
    }

    static Button Buy(ShopItemScript item)
    {
        return item.transform.Find("Buy").GetComponent<Button>();
    }

    static string Label(ShopItemScript item, string button)
    {
        return item.transform.Find(button).GetComponentInChildren<Text>().text;
    }

    static int Lit(ShopItemScript item)
    {
        // Counts the level blocks whose first child is active, which are the lit ones.
        return item.GetComponentInChildren<PowerupUILevelMeter>().blockGos.Count(b => b.transform.GetChild(0).gameObject.activeSelf);
    }

    static GameObject Hint(string name)
    {
        // Each hint is a TutorialManager field read by its name.
        return Field<GameObject>(TutorialManager.instance, name);
    }

    static void Click()
    {
        // Presses near the top centre of the screen and releases on the following frame.
        Engine.Press(new Vector2(Screen.width / 2f, Screen.height - 10));
        Engine.Frame(Dt);
        Engine.Release();
        Engine.Frame(Dt);
    }

    static float Alpha(WeatherModifier weather)
    {
        // The weather's alpha is taken from its most opaque sprite.
        return weather.weatherGo.GetComponentsInChildren<SpriteRenderer>().Max(s => s.color.a);
    }
}
