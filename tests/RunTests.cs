/*
 * Runs a game from start to crash through the shared GameTest harness. Each test starts or
 * launches a run and drives it with simulated frames, presses and taps. It then checks the game
 * manager, the lanes, powerups, events and the saved totals. The static helpers at the bottom
 * return a ready car, lane or drone, put a drone on a car, move a car into the score area, and do
 * holds and boosts, so each test builds on them instead of repeating setup. Many tests turn the
 * shield on first so that a stray drone cannot end the run partway through.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using EventType = EventManager.EventType;
using UIState = UiManager.UIState;

/// <summary>The run: start, scoring, lane holds and boosts, drones and crashes, powerups and game events.</summary>
public class RunTests : GameTest
{
    // J2
    [Fact]
    public void StartResetsTheRunAndSpawnsCarsDronesAndPowerups()
    {
        // Tutorials are skipped before launch so that no hint pauses time while the start sequence
        // is being timed.
        SkipTutorials();
        Launch();
        // The run state is changed on purpose first, so the asserts after PressStart show a real
        // reset: a new RunReport, score 0, event chance 0, lane speed back to 3 and the boost
        // ready again.
        RunReport old = Gm.currentRun;
        Gm.score = 700;
        EventManager.instance.eventChance = 40;
        Gm.lanes[0].carSpeed = 9;
        Gm.lanes[0].boostReady = false;
        GameScene.PressStart();

        Assert.NotSame(old, Gm.currentRun);
        Assert.Equal(0, Gm.score);
        Assert.Equal("0", Gm.scoreUI.text);
        Assert.Equal(0, EventManager.instance.eventChance);
        Assert.Equal(3, Gm.lanes[0].carSpeed);
        Assert.True(Gm.lanes[0].boostReady);
        Assert.NotNull(WeatherManager.instance.counter);
        // The shield keeps a drone hit from ending the run while the spawns are timed below.
        PowerUpManager.instance.shieldActive = true;
        // The first car is expected between 0.9 and 1.1 s after start, together with the first
        // drone, and a second drone within the next 3 s.
        Frames(0.9f);
        Assert.Empty(Object.FindObjectsOfType<VehicleScript>());
        Frames(0.2f);
        Assert.Single(Object.FindObjectsOfType<VehicleScript>());
        Assert.Single(Object.FindObjectsOfType<ObstacleScript>());
        Frames(3);
        Assert.Equal(2, Object.FindObjectsOfType<ObstacleScript>().Length);
        // Coins are expected within 6 s and a score doubler within 5 s after that, matched by
        // object name.
        Until(() => Powerups("Coin").Any(), 6);
        Until(() => Powerups("ScoreX2").Any(), 5);
    }

    // J3
    [Fact]
    public void ACarReachingTheScoreAreaScoresItsValueTimesTheModifier()
    {
        StartRun();
        VehicleScript car = Car();
        LaneScript lane = car.ls;
        Gm.scoreModifier = 1.5f;
        // A 2.5 s clip length fixes how long the "150" popup lives, so the later waits can bracket
        // its removal after the car itself is gone.
        Field<GameObject>(car, "floatingNumberPrefab").GetComponent<Animator>().clipLengths[0] = 2.5f;
        Score(car);

        // 100 × 1.5 = 150, where 100 is the car value that the last assert also assumes.
        Assert.Equal(150, Gm.score);
        Assert.Equal("150", Gm.scoreUI.text);
        Assert.Equal(1, Gm.currentRun.totalCarsThisRun);
        Assert.Equal(1, Save.totalCars);
        Assert.Contains(Find<Canvas>("WorldCanvas").GetComponentsInChildren<Text>(), t => t.text == "150");
        // The scored car leaves the lane's list at once, but its object lives on for about 2 s.
        Assert.DoesNotContain(car, lane.vehicleList);
        Frames(1.9f);
        Assert.True(car != null);
        Frames(0.2f);
        Assert.True(car == null);
        Assert.Contains(Find<Canvas>("WorldCanvas").GetComponentsInChildren<Text>(), t => t.text == "150");
        Frames(0.5f);
        Assert.DoesNotContain(Find<Canvas>("WorldCanvas").GetComponentsInChildren<Text>(), t => t.text == "150");

        // The weather's and the car's own multipliers scale the score too.
        WeatherManager.instance.currentWeather.scoreModifier = 2;
        VehicleScript next = Car();
        next.carMultiplier = 3;
        Score(next);
        // 150 + 100 × 1.5 × 2 × 3 = 1050: the run modifier, the weather modifier and the car
        // multiplier all multiply the base value.
        Assert.Equal(150 + 100 * 1.5f * 2 * 3, Gm.score);
    }

    // J4
    [Fact]
    public void HoldingALaneStopsItsCarsAndSpawnsUntilRelease()
    {
        StartRun();
        PowerUpManager.instance.shieldActive = true;
        // Two cars that are low on the lane, so neither can score while the lane is held.
        LaneScript lane = LaneWithTwoCars();
        List<VehicleScript> cars = lane.vehicleList.ToList();
        Engine.Press(ScreenPoint(lane));
        // Waiting past tapDelay turns the press into a hold, and positions are sampled only after
        // that, because cars may still move before the hold starts.
        Frames(Gm.tapDelay + 0.1f);
        float[] ys = cars.Select(c => c.transform.position.y).ToArray();
        Frames(3);

        Assert.All(cars, c => Assert.False(c.isMoving));
        // Equal y values after 3 s show that the cars really stood still, not just that they are
        // flagged as stopped.
        Assert.Equal(ys, cars.Select(c => c.transform.position.y));
        Assert.Equal(cars, lane.vehicleList);
        Assert.Equal(1, Gm.currentRun.laneStopedWithCars);
        Engine.Release();
        Frames(1.5f);
        Assert.All(cars, c => Assert.True(c.isMoving));
        // Each car is compared with its own starting y through its index in the copied list.
        Assert.All(cars, c => Assert.True(c.transform.position.y > ys[cars.IndexOf(c)]));
    }

    // J5
    [Fact]
    public void ADoubleTapBoostsALaneThenItsArrowsRecharge()
    {
        StartRun();
        PowerUpManager.instance.shieldActive = true;
        LaneScript lane = LaneWithCars(2);
        List<VehicleScript> cars = lane.vehicleList.ToList();
        float[] speeds = cars.Select(c => c.speed).ToArray();
        DoubleTap(lane);

        // Right after the second tap every car's speed is multiplied by doubletapMultiplier, and
        // the arrows go nearly transparent.
        Assert.Equal(speeds.Select(s => s * Gm.doubletapMultiplier), cars.Select(c => c.speed));
        Assert.All(lane.boostArrows, a => Assert.True(a.color.a < 0.1f));
        Assert.True(Gm.currentRun.didBoost);
        Assert.Equal(1, Gm.currentRun.boostUsed);
        // Speeds are back after doubleTapDurations. At half of boostRechargeTime the arrows are
        // about half opaque, and at the full time they are opaque and the boost is ready.
        Frames(Gm.doubleTapDurations);
        Assert.Equal(speeds, cars.Select(c => c.speed));
        Frames(Gm.boostRechargeTime / 2 - Gm.doubleTapDurations);
        Assert.All(lane.boostArrows, a => Assert.InRange(a.color.a, 0.4f, 0.6f));
        Frames(Gm.boostRechargeTime / 2);
        Assert.True(lane.boostReady);
        Assert.All(lane.boostArrows, a => Assert.True(a.color.a >= 1));
    }

    // J6
    [Fact]
    public void ADroneCrossesWithAnEdgePointerAndAHitOnAnotherColourEndsTheRun()
    {
        SkipTutorials();
        Launch();
        // With currentSpeed at 10, the drone's speed is still expected to equal maxObsSpeed.
        Gm.currentSpeed = 10;
        GameScene.PressStart();
        ObstacleScript drone = Drone();
        float x = drone.transform.position.x;

        Assert.Equal(Gm.maxObsSpeed, drone.speed);
        // The edge pointer sits 75 px in from the screen side the drone comes from: the right edge
        // when x > 0, otherwise the left edge.
        Assert.Equal(x > 0 ? Screen.width - 75 : 75, drone.pointerInstance.GetComponent<RectTransform>().position.x);
        Frames(0.5f);
        // In 0.5 s the drone moves 1.8 to 2.1 units toward the centre, and by then its pointer has
        // been destroyed.
        Assert.InRange(Mathf.Abs(x) - Mathf.Abs(drone.transform.position.x), 1.8f, 2.1f);
        Assert.True(drone.pointerInstance == null);

        VehicleScript car = Car();
        Gm.currentRun.coinsCollected = 3;
        int coins = Save.currency;
        // A hit by a drone of the other colour ends the run at once and adds the run's 3 coins to
        // the saved currency straight away.
        Hit(drone, car, false);
        Assert.False(Gm.GameRunning);
        Assert.Equal(coins + 3, Save.currency);
        // The run report opens between 0.4 and 0.6 s after the crash, and the coins are not added
        // a second time.
        Frames(0.4f);
        Assert.Equal(UIState.Game, UiManager.instance.currentUI);
        Frames(0.2f);
        Assert.Equal(UIState.RunReport, UiManager.instance.currentUI);
        Assert.Equal(coins + 3, Save.currency);
    }

    /// <summary>
    /// Every case must leave the run going and the Game UI open; only the clear-area case also
    /// removes the drone.
    /// </summary>
    [Theory]
    [InlineData("same colour")]
    [InlineData("shield")]
    [InlineData("clear area")]
    public void ADroneEndsNothingWithTheSameColourAShieldOrInAClearArea(string kind)
    {
        StartRun();
        VehicleScript car = Car();
        ObstacleScript drone = Drone();
        PowerUpManager.instance.shieldActive = kind == "shield";
        // x 6.5 puts the drone in the clear area; in this case it is never placed on the car.
        if (kind == "clear area") drone.transform.position = new Vector3(6.5f, 0, 0);
        else Hit(drone, car, kind == "same colour");
        Frames(0.6f);

        Assert.True(Gm.GameRunning);
        Assert.Equal(UIState.Game, UiManager.instance.currentUI);
        Assert.Equal(kind == "clear area", drone == null);
    }

    // J7
    [Fact]
    public void ACarTouchingPowerupsGetsAShieldDoubleScoreAndACoinForTheirLevelsDurations()
    {
        StartRun();
        VehicleScript car = Car();
        // Powerup 4 stays off the lanes so its own lifetime timer can be watched. Ids 1, 3 and 4
        // placed on the car give a shield, the score doubler and a coin.
        PowerupScript missed = Drop(4);
        foreach (int id in new[] { 1, 3, 4 }) Drop(id).transform.position = car.transform.position;
        // One frame lets the car pick up all three; each pickup counts toward both powerup totals.
        Engine.Frame(Dt);

        Assert.True(PowerUpManager.instance.shieldActive);
        Assert.True(car.isShielded);
        Assert.True(Gm.scoreMultiplierActive);
        Assert.Equal(1, Gm.currentRun.coinsCollected);
        Assert.Equal(1, Save.totalCoinsCollected);
        Assert.Contains(Find<Canvas>("Canvas").GetComponentsInChildren<Text>(), t => t.text == "1" && t.color == Color.yellow);
        Assert.Equal(3, Save.powerupsCollected);
        Assert.Equal(3, Gm.currentRun.collectedPowerups);
        // The car scores while the doubler is active, so the recorded score must be twice the
        // car's value.
        Score(car);
        float scored = Gm.score;
        // The missed powerup's timer is about half full at 2.4 s. The shield is off by 4.1 s, the
        // missed powerup is gone by 5.1 s and the doubler has ended by 6.1 s.
        Frames(2.4f);
        Assert.InRange(Field<GameObject>(missed, "timerGo").GetComponent<Image>().fillAmount, 0.4f, 0.6f);
        Frames(1.7f);
        Assert.False(PowerUpManager.instance.shieldActive);
        Frames(1);
        Assert.True(missed == null);
        Frames(1);
        Assert.Equal(1, Gm.scoreModifier);
        Assert.False(Gm.scoreMultiplierActive);
        Assert.Equal(2 * car.value, scored);
    }

    [Fact]
    public void ASecondShieldRestartsTheShieldTime()
    {
        // The shield is taken at start and again about 2 s later. It is still on 5 s in and off by
        // 6.2 s, so the second pickup restarted the shield time.
        StartRun();
        Drop(1).transform.position = Car().transform.position;
        Engine.Frame(Dt);
        Frames(2);
        Drop(1).transform.position = Car().transform.position;
        Engine.Frame(Dt);
        Frames(3);

        Assert.True(PowerUpManager.instance.shieldActive);
        Frames(1.2f);
        Assert.False(PowerUpManager.instance.shieldActive);
    }

    [Fact]
    public void ASpareTireStaysForItsLevelsDurationAndCanBeTaken()
    {
        StartRun();
        PowerUpManager.instance.shieldActive = true;
        // A SpareTire entry with id 2 and a 3 s duration is added for this test, and the object
        // reuses powerup 1's prefab with its type switched.
        PowerUpManager.instance.allPowerups.Add(new PowerupInfo { Title = "SpareTire", id = 2, levelInfo = new List<PowerupLevel> { new PowerupLevel { duration = 3 } } });
        GameObject go = Object.Instantiate(PowerUpManager.instance.GetPowerupById(1).go, Gm.lanes[0].transform);
        go.transform.position = new Vector3(10, 0, 0);
        go.GetComponent<PowerupScript>().powerupType = PowerupScript.Powerup.SPARETIRE;
        // The tire is still present after 2 s, inside its 3 s duration.
        Frames(2);

        Assert.True(go != null);
        go.transform.position = Car().transform.position;
        Engine.Frame(Dt);
        // Moving it onto a car adds exactly one spare tire.
        Assert.Equal(1, PowerUpManager.instance.spareTires);
    }

    // J8
    [Fact]
    public void ScoringRaisesTheEventChanceAndAnEventFiresTwoSecondsAfterTheAlarm()
    {
        StartRun();
        PowerUpManager.instance.shieldActive = true;
        EventManager em = EventManager.instance;
        // The test waits for two cars anywhere, then one frame so both have started before they
        // are scored.
        Until(() => Gm.lanes.Sum(l => l.vehicleList.Count) >= 2, 10);
        Engine.Frame(Dt);
        List<VehicleScript> cars = Gm.lanes.SelectMany(l => l.vehicleList).ToList();
        Score(cars[0]);
        // A score raises the event chance from 0 to 1 without firing an event.
        Assert.Equal(1, em.eventChance);
        Assert.Equal(0, Gm.currentRun.triggeredEvents);

        // At 99 the next score raises the chance to 100, so an event is certain to fire and the
        // alarm animation is triggered.
        em.eventChance = 99;
        Score(cars[1]);
        Assert.Equal(1, Gm.currentRun.triggeredEvents);
        Assert.Contains("Trigger", Find<Animator>("EventAlarm").triggers);
        Frames(1.9f);
        Assert.Equal(0, Save.survivedTotalEvents);
        Frames(0.2f);
        Assert.Equal(1, Save.survivedTotalEvents);
        // The event counts as survived 2 s after the alarm, and the chance drops by 30 from 100.
        Assert.Equal(100 - 30, em.eventChance);
    }

    /// <summary>Probe values before, 2 s after the alarm and after the event's duration (-1: nothing to restore).</summary>
    [Theory]
    [InlineData(EventType.SpawnCars, 0, 4, -1)]
    [InlineData(EventType.SpawnDrones, 1, 3, -1)]
    [InlineData(EventType.IncreaseCarSpeed, 3, 4, 3)]
    [InlineData(EventType.SetDroneSpeed, 0, 3, 0)]
    [InlineData(EventType.SetPowerupRate, 8, 0, 8)]
    [InlineData(EventType.DisableBoostForTime, 1, 0, 1)]
    public void EachEventTypeDoesItsEffectForItsDuration(EventType type, float before, float during, float after)
    {
        StartRun();
        PowerUpManager.instance.shieldActive = true;
        // An interval of 100 keeps regular car spawns out of the probe counts.
        Gm.carSpawnInterval = 100;
        EventManager em = EventManager.instance;
        EventManager.GameEvent gameEvent = em.eventList.First(e => e.type == type);
        if (type == EventType.SpawnCars) gameEvent.amount = GameScene.Lanes + 2; // above the lane count: capped
        // With only this event left in the list, the routine that is started directly has to fire
        // it.
        em.eventList = new List<EventManager.GameEvent> { gameEvent };
        Gm.StartCoroutine(Gm.FireEventRoutine());
        Frames(1.9f);
        UnityEngine.Random.InitState(1); // lane draws that repeat: only the redraw gives every lane a car
        Assert.Equal(before, Probe(type));
        Frames(0.2f);
        Assert.Equal(during, Probe(type));
        // After the event's duration the rates and speeds must return to their values from before
        // the event.
        Frames(gameEvent.duration);
        if (after >= 0) Assert.Equal(after, Probe(type));
    }

    [Fact]
    public void ATapIsNoHoldAndBoostsWaitForTheRechargeAndCountOnlyWithTwoCars()
    {
        StartRun();
        PowerUpManager.instance.shieldActive = true;
        LaneScript one = LaneWithCars();
        VehicleScript car = one.vehicleList[0];
        // One tap is not a hold: after tapDelay the lane is still ready and its car keeps moving.
        Tap(one);
        Frames(Gm.tapDelay + 0.1f);
        Assert.True(one.isReady && car.isMoving);

        HoldThenBoost(one);
        Frames(Gm.doubleTapDurations + 0.1f);
        float speed = car.speed;
        // A second double tap during the recharge leaves the car's speed unchanged.
        DoubleTap(one);
        Assert.Equal(speed, car.speed);
        // A hold and a boost on a lane with one car count toward neither stat; on a lane with two
        // cars each counts once.
        Assert.Equal(0, Gm.currentRun.laneStopedWithCars);
        Assert.Equal(0, Gm.currentRun.boostUsed);
        HoldThenBoost(LaneWithTwoCars());
        Assert.Equal(1, Gm.currentRun.laneStopedWithCars);
        Assert.Equal(1, Gm.currentRun.boostUsed);
    }

    [Fact]
    public void KeepPlayingIsOfferedOnceAt1500AndCrashCoinsArePaidOnce()
    {
        StartRun();
        Gm.score = 1500;
        Gm.currentRun.coinsCollected = 2;
        int coins = Save.currency;
        // A crash at 1500 points offers Keep Playing while the Game UI stays open, and the 2
        // collected coins are added at the crash.
        Crash();
        Frames(0.6f);
        Assert.True(GameScene.KeepPlaying.activeSelf);
        Assert.Equal(UIState.Game, UiManager.instance.currentUI);
        Assert.Equal(coins + 2, Save.currency);

        Gm.KeepPlaying();
        // The run is going again 3.2 s after KeepPlaying.
        Frames(3.2f);
        Assert.True(Gm.GameRunning);
        Gm.currentRun.coinsCollected = 5;
        // On the second crash the offer is not shown and the report opens. The currency ends at
        // the start value plus 5, not plus 7, so the run's coins count once.
        Crash();
        Frames(0.6f);
        Assert.False(GameScene.KeepPlaying.activeSelf);
        Assert.Equal(UIState.RunReport, UiManager.instance.currentUI);
        Assert.Equal(coins + 5, Save.currency);
    }

    [Fact]
    public void SpawnersWithTwoPointsSpawnWhenNoPointIsFreeOfBothLastSpawns()
    {
        StartRun();
        List<Spawner> spawners = SpawnManager.instance.spawnerList;
        // Removing the third spawn point leaves each spawner with two points.
        foreach (Spawner s in spawners) Field<List<GameObject>>(s, "spawnPoints").RemoveAt(2);
        int before = Gm.scoreables.Count;
        // Left, right (at the other height), then left again with both its points taken.
        Task spawns = Task.Run(() => { for (int i = 0; i < 3; i++) spawners[i % 2].SpawnScoreable(); });

        // The spawns run on a task, so a search for a free point that never ends fails after 5 s
        // instead of hanging the tests.
        Assert.True(spawns.Wait(5000), "spawning hung");
        Assert.Equal(before + 3, Gm.scoreables.Count);
    }

    [Fact]
    public void EveryDronePrefabGetsSpawned()
    {
        StartRun();
        // Twenty spawns are expected to use both drone prefabs, checked by name.
        for (int i = 0; i < 20; i++) SpawnManager.instance.SpawnDrone();

        Assert.Equal(new[] { "DroneA", "DroneB" }, Gm.scoreables.Select(d => d.name).Distinct().OrderBy(n => n));
    }

    // ---- Helpers

    /// <summary>A car of the run, after its Start gave it a colour.</summary>
    static VehicleScript Car()
    {
        VehicleScript car = LaneWithCars().vehicleList[0];
        Engine.Frame(Dt);
        return car;
    }

    /// <summary>A lane with two cars, none so near the top that it scores within a hold.</summary>
    static LaneScript LaneWithTwoCars()
    {
        LaneScript lane = null;
        // The assignment inside the condition keeps the matching lane. y below 3.5 keeps both cars
        // well below the score height of 5.8 that Score uses.
        Until(() => (lane = Gm.lanes.FirstOrDefault(l => l.vehicleList.Count == 2 && l.vehicleList.All(c => c.transform.position.y < 3.5f))) != null, 20);
        return lane;
    }

    static ObstacleScript Drone()
    {
        ObstacleScript drone = null;
        // Waits up to 6 s for any drone, then one frame so its Start runs before the caller reads
        // its position or pointer.
        Until(() => (drone = Object.FindObjectOfType<ObstacleScript>()) != null, 6);
        Engine.Frame(Dt);
        return drone;
    }

    /// <summary>Puts the drone on the car, of the car's colour or the other one.</summary>
    static void Hit(ObstacleScript drone, VehicleScript car, bool sameColour)
    {
        // Only BLUE and GREEN are considered: a BLUE car gets GREEN as the other colour, and any
        // other car colour gets BLUE.
        var other = car.colorEnum == ObstacleScript.ColorEnum.BLUE ? ObstacleScript.ColorEnum.GREEN : ObstacleScript.ColorEnum.BLUE;
        drone.color = sameColour ? car.colorEnum : other;
        drone.transform.position = car.transform.position;
        Engine.Frame(Dt);
    }

    static void Crash()
    {
        // This is always a hit by the other colour, which ends a run that has no shield.
        Hit(Drone(), Car(), false);
    }

    /// <summary>Moves the car into the score area for one frame.</summary>
    static void Score(VehicleScript car)
    {
        // y 5.8 lies in the score area; x is kept and z is set to 0.
        car.transform.position = new Vector3(car.transform.position.x, 5.8f, 0);
        Engine.Frame(Dt);
    }

    static void HoldThenBoost(LaneScript lane)
    {
        // A press held past tapDelay makes a hold; the lane is released and given a frame before
        // the double tap.
        Engine.Press(ScreenPoint(lane));
        Frames(Gm.tapDelay + 0.1f);
        Engine.Release();
        Engine.Frame(Dt);
        DoubleTap(lane);
    }

    static void DoubleTap(LaneScript lane)
    {
        Tap(lane);
        Tap(lane);
    }

    /// <summary>Spawns a powerup by id off the lanes, as PowerUpManager does, and lets it start.</summary>
    static PowerupScript Drop(int id)
    {
        GameObject go = Object.Instantiate(PowerUpManager.instance.GetPowerupById(id).go, Gm.lanes[0].transform);
        // It is parked at x 10, off the lanes, so it is picked up only when a test moves it onto a
        // car.
        go.transform.position = new Vector3(10, 0, 0);
        Engine.Frame(Dt);
        return go.GetComponent<PowerupScript>();
    }

    static IEnumerable<PowerupScript> Powerups(string name)
    {
        return Object.FindObjectsOfType<PowerupScript>().Where(p => p.name == name);
    }

    static float Probe(EventType type)
    {
        // Returns one number per event type: lanes with exactly one car, the drone count, the mean
        // lane car speed, the drone speed only while its event is on, the powerup interval, and
        // otherwise 1 or 0 for whether powerups are allowed.
        switch (type)
        {
            case EventType.SpawnCars: return Gm.lanes.Count(l => l.vehicleList.Count == 1);
            case EventType.SpawnDrones: return Object.FindObjectsOfType<ObstacleScript>().Length;
            case EventType.IncreaseCarSpeed: return Gm.lanes.Average(l => l.carSpeed);
            case EventType.SetDroneSpeed: return EventManager.instance.droneSpeedEventActive ? SpawnManager.instance.modifiedSpeed : 0;
            case EventType.SetPowerupRate: return PowerUpManager.instance.powerupIntervals;
            default: return PowerUpManager.instance.isAllowed ? 1 : 0;
        }
    }
}
