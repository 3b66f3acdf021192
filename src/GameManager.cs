using TMPro;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.UI;

public class GameManager : MonoBehaviour
{
    /// <summary>
    /// GameStart is raised by StartGame and KeepPlaying only when it has subscribers. GameEnd is
    /// invoked without a null check by ShowRunReport and ForceRunReport, which relies on Start
    /// having subscribed GMGameEnd.
    /// </summary>
    public static event GameEvent GameStart, GameEnd, GamePaused, GameResumed;
    /// <summary>
    /// Set by the first Awake; any later manager destroys only its own component, not its
    /// GameObject.
    /// </summary>
    public static GameManager instance;

    [SerializeField] private List<WorldInfo> worlds;

    [SerializeField] private Animator objectiveWindowAnim;

    [SerializeField] private Text objectiveDoneText;
    [SerializeField] private Animator objectiveDoneAnim;

    [SerializeField] private GameObject zonePowerupWarningGo;

    public int zoneTransitionTime;
    public int zoneNum;
    /// <summary>
    /// Seconds added, together with zonePowerupInGameTime, after each accepted zone check before
    /// CanGoNextZone can succeed again; StartGame also uses it as the earliest level time for the
    /// first switch.
    /// </summary>
    public float zoneSwitchCoolDown;
    /// <summary>
    /// Seconds the warning particles play at the next zone powerup's location before the powerup is
    /// spawned.
    /// </summary>
    public float zonePowerupWarningTime;
    public float zonePowerupInGameTime;

    [SerializeField] private Animator transitionAnimator;

    public bool debug;
    /// <summary>
    /// Seconds of run time between lane car spawns; SpawnCars schedules them on a fixed grid of
    /// this interval.
    /// </summary>
    public float carSpawnInterval;
    public float timeToMaxSpeed;
    [HideInInspector] public float currentSpeed = 1;

    [Header("Settings")]
    public float minObsSpeed = 1;
    public float maxObsSpeed = 4;

    public float maxDiffScore = 10000;

    public float minSpawnTime = 2;
    public float maxSpawnTime = 4;

    public float minCarSpeed = 1;
    public float maxCarSpeed = 4;

    public float boostRechargeTime = 3;

    [Header("Double Tap Settings")] public float tapDelay = .3f;
    public float doubleTapDurations = 1;
    public float doubletapMultiplier = 2;

    public AudioMixer masterMixer;

    [Space(20)] public bool musicOn = true;
    public bool soundFxOn = true;

    public bool canContiniue = true;
    public bool useColors = true;
    public bool canDoubleCoins = false;

    /// <summary>
    /// Written by both AddScore overloads and DebugAddScoreScore, but only the multi-argument
    /// AddScore applies modifiers, refreshes scoreUI and adds to currentRun.collectedInZone.
    /// </summary>
    public float score = 0;

    /// <summary>
    /// Multiplied by ModifyScoreForTime and reset to 1 when it ends and at StartGame; AddScore
    /// rewrites a 0 here as 1.
    /// </summary>
    public float scoreModifier = 1;
    public bool scoreMultiplierActive = false;

    /// <summary>
    /// Grows by em.eventValue each time an event fires, so the event roll's threshold changes
    /// within a run; StartGame resets it to 1.
    /// </summary>
    [HideInInspector] public float currentEventMod = 1;

    public Text scoreUI;

    public bool GameRunning;

    public Button startBtn;

    public GameObject loseScreen;

    public List<LaneScript> lanes;

    /// <summary>
    /// Run-relative time of the last scheduled spawn, advanced in whole intervals rather than set
    /// to the current time.
    /// </summary>
    private float lastSpawnTime;

    public SpawnManager spawnManager;

    /// <summary>
    /// ClearGame destroys every entry but leaves the list itself untouched.
    /// </summary>
    [HideInInspector] public List<GameObject> scoreables;


    //Game Audio
    public AudioClip backgroundMusic;

    [SerializeField] private GameObject resumeBtnGo;
    public GameObject unPauseOverlay;

    public Text unpauseCounter;

    public bool IsPaused;

    public GameObject collisionExplosionGo;

    public AudioClip explosionSound;

    [SerializeField] private float shakeAmount;
    [SerializeField] private float shakeDuration;
    [SerializeField] private float decreaseFactor;
    /// <summary>
    /// Held from CollisionDetected so KeepPlaying can remove the two objects that crashed before
    /// the run resumes.
    /// </summary>
    private GameObject crashedDrone;
    private GameObject crashedCar;

    [SerializeField] private Animator highScoreAnim;
    [SerializeField] private GameObject keepPlayingGo;
    [SerializeField] private GameObject DoubleCoinsGo;

    //ZoneGeneration
    [HideInInspector] public RunReport currentRun;

    public GameObject currentPreset;

    [SerializeField] private Animator zoneTextAnim;
    [SerializeField] private TextMeshProUGUI zoneTextObj;

    private EventManager em;

    private IEnumerator pauseRoutine;
    private TutorialManager tm;

    /// <summary>
    /// Coins from this run already credited to currency, so a second crash after continuing credits
    /// only the new ones: 30 coins at the first crash credit 30, and 45 at the second credit 15.
    /// </summary>
    private int alreadyAwardedCoins = 0;
    private Transform camTransform;
    private Vector3 originalCamPos;

    private float eventMod;

    /// <summary>
    /// Counted once per StartGame and sent to analytics when the application quits.
    /// </summary>
    [HideInInspector] private int runNum;

    [HideInInspector] public float timeSinceRunStart;
    private RankScript rs;
    private PlayerScript ps;

    [HideInInspector] public int currentTab;

    /// <summary>
    /// Indexed by currentDifficulty. Each entry's presetContainer children are alternative zone
    /// layouts, and its scoreThreshold and carThreshold gate leaving that zone. GetZone raises the
    /// last entry's thresholds in place, and RunEnd restores it from lastDiff.
    /// </summary>
    [HideInInspector] public List<DifficultySetting> difficultys;
    public int currentDifficulty = 0;
    /// <summary>
    /// Measured in Time.timeSinceLevelLoad seconds, not in run time.
    /// </summary>
    float lastZoneSwitchTime;
    /// <summary>
    /// Coroutine handles are kept so a newer start, or GMGameEnd, can stop the running instance.
    /// </summary>
    IEnumerator ZoneTransition;
    IEnumerator ZonePowerupSpawn;
    IEnumerator scoreMultiplierRoutine;
    /// <summary>
    /// Set by ShowRunReport and consumed by RestartLevel, so the next StartGame goes back to a
    /// zone-0 preset.
    /// </summary>
    private bool resetLVL;

    /// <summary>
    /// Holds the zone warning effects; CleanGarbage destroys the live ones but never removes
    /// entries from the list.
    /// </summary>
    [HideInInspector] public List<GameObject> garbageList;
    /// <summary>
    /// A separate DifficultySetting (the type is a class, since its list elements are modified in
    /// place) holding the last difficulty's values as they were at StartGame, before GetZone raised
    /// them.
    /// </summary>
    private DifficultySetting lastDiff;

    [HideInInspector] public bool shopIsOpen;

    [HideInInspector] public bool rankedUp;

    /// <summary>
    /// Keeps only the first manager as instance so the static accessor has one target.
    /// </summary>
    private void Awake()
    {
        if (instance == null)
        {
            instance = this;
        }
        else
        {
            Debug.Log("Found Another Game Manager !! Destroying this one on : " + gameObject.name);
            Destroy(this);
        }
    }

    /// <summary>
    /// garbageList must exist before any warning effect is added, and GetZone(0) activates a random
    /// zone-0 preset right away. The camera's position is captured here as the rest point that
    /// CameraShakeRoutine returns to.
    /// </summary>
    private void Start()
    {
        garbageList = new List<GameObject>();
        GetZone(0);
        ps = PlayerScript.instance;
        rs = RankScript.instance;
        tm = TutorialManager.instance;
        spawnManager = FindObjectOfType<SpawnManager>();
        em = EventManager.instance;
        PlayMusic();
        camTransform = Camera.main.transform;
        originalCamPos = camTransform.position;
        // The event is static and outlives this object, so OnDestroy removes this handler again.
        GameEnd += GMGameEnd;
    }

    private void OnDestroy()
    {
        GameEnd -= GMGameEnd;
    }

    // Update is called once per frame
    void Update()
    {
        // Run time uses scaled deltaTime, so while timeScale is 0 both the clock and car spawning
        // stop.
        if (GameRunning)
        {
            timeSinceRunStart += Time.deltaTime;

            SpawnCars();
        }
    }

    public void CheckRankObjectives()
    {
        // ranks is indexed by rank - 1, so player rank is 1-based; each achieved goal is completed
        // and saved on its own.
        List<Goal> goals = RankScript.instance.ranks[ps.playerData.rank - 1].goals;

        foreach (Goal g in goals)
        {
            if (g.IsAchieved())
            {
                g.Complete();
                ps.SaveLocalGameData();
            }

            Debug.Log("Objective : " + g.GetDescription() + " is " + g.IsAchieved());
        }
    }

    /// <summary>
    /// The string overload of StopCoroutine matches only coroutines started by name, which is how
    /// EventLogic starts FireEventRoutine. A stopped score multiplier leaves scoreModifier raised
    /// until StartGame resets it to 1.
    /// </summary>
    private void GMGameEnd()
    {
        StopCoroutine("FireEventRoutine");
        if (scoreMultiplierRoutine != null)
        {
            StopCoroutine(scoreMultiplierRoutine);
        }
        if (ZonePowerupSpawn != null)
        {
            StopCoroutine(ZonePowerupSpawn);
        }
    }

    /// <summary>
    /// With an interval of 2, lastSpawnTime 2 and run time 4.1, one car spawns and lastSpawnTime
    /// becomes 4; after a long frame the spawns catch up one per frame.
    /// </summary>
    private void SpawnCars()
    {
        if (timeSinceRunStart >= lastSpawnTime + carSpawnInterval)
        {
            //Make sure it wont just repeat wrongly :D
            lastSpawnTime += carSpawnInterval;
            //Spawn car
            int lanenum = Random.Range(0, lanes.Count);
            // Random.Range with ints excludes the upper bound, so every lane index from 0 to
            // lanes.Count - 1 can be drawn.
            lanes[lanenum].SpawnCar();
        }
    }

    /// <summary>
    /// Amount 10, scoreModifier 2, weather 1.5 and carMultiplier 1 add 30 points. A 0 in any
    /// multiplier counts as 1. The event roll, the objective check and the zone check still run
    /// when GameRunning is false.
    /// </summary>
    public void AddScore(float amount, float length = 1, float speed = 1, float carMultiplier = 1)
    {
        carMultiplier = carMultiplier == 0 ? 1 : carMultiplier;
        scoreModifier = scoreModifier == 0 ? 1 : scoreModifier;

        Debug.Log("Car Modifier Is : " + carMultiplier + "   Score Modifier : " + scoreModifier);

        float weatherMulti = WeatherManager.instance.currentWeather.scoreModifier == 0
            ? 1
            : WeatherManager.instance.currentWeather.scoreModifier;
        if (GameRunning)
        {
            float amountToAdd = amount * scoreModifier * weatherMulti * carMultiplier;

            score += amountToAdd;

            currentRun.collectedInZone += amountToAdd;
            if (scoreUI)
            {
                // F0 rounds the float score for display only; the field keeps its fraction.
                scoreUI.text = score.ToString("F0");
            }
        }

        EventLogic();

        CheckObjectives();

        SpawnNextZonePowerup();
    }

    /// <summary>
    /// eventChance rises by one on every scoring call. The int overload of Random.Range draws 0 to
    /// 99, so with eventChance 20 and both modifiers 1, rolls 0 to 19 fire an event, a 20% chance;
    /// any product above 99 fires on every call.
    /// </summary>
    private void EventLogic()
    {
        em.eventChance++;
        float chance = UnityEngine.Random.Range(0, 100);
        em.TotalChance = em.eventChance * em.eventModifier * currentEventMod;

        //Event Start.
        if (em.eventChance * em.eventModifier * currentEventMod > chance)
        {
            currentEventMod += em.eventValue;
            em.TotalChance = em.eventChance * em.eventModifier * currentEventMod;
            StartCoroutine("FireEventRoutine");

            TutorialManager.instance.EventTutorial();
        }
    }

    /// <summary>
    /// Started by name so GMGameEnd can stop it by name. The event is counted before the scaled
    /// two-second alarm, and a crash during the alarm cancels only the event itself.
    /// </summary>
    public IEnumerator FireEventRoutine()
    {
        currentRun.triggeredEvents++;
        em.PlayAlarmSound();
        em.ActivateEventAlarm();
        yield return new WaitForSeconds(2);
        if (GameRunning)
        {
            FireGameEvent(em.GetRandEvent());
        }
    }

    /// <summary>
    /// Signature shared by the static game events.
    /// </summary>
    public delegate void GameEvent();

    /// <summary>
    /// Also counts a survived event on the player data, before any effect is applied.
    /// </summary>
    private void FireGameEvent(EventManager.GameEvent _gameEvent)
    {
        PlayerScript.instance.playerData.survivedTotalEvents++;
        int totalLanes = lanes.Count;
        switch (_gameEvent.type)
        {
            case EventManager.EventType.SpawnCars:

                List<int> usedLanes = new List<int>();

                // Capping the count at the lane count lets the retry loop below always find an
                // unused lane: with 3 lanes, an amount of 5 becomes 3 and each lane gets one car.
                _gameEvent.amount = _gameEvent.amount > totalLanes ? totalLanes : _gameEvent.amount;

                for (int i = 0; i < _gameEvent.amount; i++)
                {
                    int lane = Random.Range(0, totalLanes);
                    while (usedLanes.Contains(lane))
                    {
                        lane = Random.Range(0, totalLanes);
                    }

                    usedLanes.Add(lane);
                    lanes[lane].SpawnCar();
                }

                break;
            case EventManager.EventType.SpawnDrones:
                for (int i = 0; i < _gameEvent.amount; i++)
                {
                    spawnManager.SpawnDrone();
                }

                break;
            case EventManager.EventType.IncreaseCarSpeed:
                for (int i = 0; i < lanes.Count; i++)
                {
                    lanes[i].AddLaneSpeed(_gameEvent.amount, _gameEvent.duration);
                }

                EventManager.instance.ToggleCarSpeedEvent(true, _gameEvent.duration);
                break;
            case EventManager.EventType.SetDroneSpeed:
                SpawnManager.instance.modifiedSpeed = _gameEvent.amount;
                em.ToggleDroneSpeedEvent(true, _gameEvent.duration);
                break;
            case EventManager.EventType.SetPowerupRate:
                PowerUpManager.instance.SetPowerupInterval(_gameEvent.amount, _gameEvent.duration);
                break;
            case EventManager.EventType.DisableBoostForTime:
                PowerUpManager.instance.BlockPowerups(_gameEvent.duration);
                break;
            default:
                break;
        }

        // A fired event lowers the running chance by its own reduction, floored at 0, so the next
        // roll starts lower.
        em.eventChance -= _gameEvent.chanceReduction;
        em.eventChance = em.eventChance < 0 ? 0 : em.eventChance;
    }

    public void ModifyScoreMultiplier(float time, float amount)
    {
        // Only the latest handle is stored, so GMGameEnd can stop only the most recent multiplier.
        scoreMultiplierRoutine = ModifyScoreForTime(time, amount);
        StartCoroutine(scoreMultiplierRoutine);
    }

    /// <summary>
    /// Two overlapping 2x multipliers give scoreModifier 4, and the first to expire drops it back
    /// to 1.
    /// </summary>
    private IEnumerator ModifyScoreForTime(float time, float amount)
    {
        scoreMultiplierActive = true;
        scoreModifier *= amount;

        yield return new WaitForSeconds(time);
        // Resets to 1 instead of dividing, so overlapping multipliers all end when the first
        // one expires.
        scoreModifier = 1;
        scoreMultiplierActive = false;
    }

    public void CameraShake()
    {
        StartCoroutine(CameraShakeRoutine());
    }

    /// <summary>
    /// Each frame moves the camera to a random point within shakeAmount of its rest position. Time
    /// advances by scaled deltaTime, so the shake freezes while paused, and the camera is put back
    /// at the rest position at the end.
    /// </summary>
    public IEnumerator CameraShakeRoutine()
    {
        float t = 0;


        while (t < shakeDuration)
        {
            camTransform.localPosition = originalCamPos + Random.insideUnitSphere * shakeAmount;
            yield return null;
            t += Time.deltaTime;
        }

        camTransform.localPosition = originalCamPos;
    }

    /// <summary>
    /// The last difficulty is snapshotted first so RunEnd can undo threshold raises made during
    /// this run. currentRun is created before RestartLevel because GetZone writes its zone fields.
    /// </summary>
    public void StartGame()
    {
        rankedUp = false;
        lastDiff = new DifficultySetting();
        lastDiff.carThreshold = difficultys[difficultys.Count - 1].carThreshold;
        lastDiff.presetContainer = difficultys[difficultys.Count - 1].presetContainer;
        lastDiff.scoreThreshold = difficultys[difficultys.Count - 1].scoreThreshold;

        if (tm == null)
        {
            tm = TutorialManager.instance;
        }

        if (PlayerScript.instance.playerData.totalCoinsCollected == 1)
        {
            PlayerScript.instance.playerData.totalCoinsCollected = 0;
        }

        GameRunning = true;
        CleanGarbage();
        currentRun = new RunReport();
        currentDifficulty = 0;
        lastZoneSwitchTime = zoneSwitchCoolDown;
        // Reloads zone 0 only after a run reached the run report; the first game keeps the preset
        // chosen in Start.
        RestartLevel();

        zoneNum = 1;
        runNum++;

        PowerUpManager.instance.isAllowed = true;
        currentEventMod = 1;
        em.TotalChance = em.eventChance * em.eventModifier * currentEventMod;

        AdmobService.instance.GetRewardAd();

        alreadyAwardedCoins = 0;
        scoreModifier = 1;

        canContiniue = true;
        canDoubleCoins = true;
        scoreMultiplierActive = false;

        tm.inputAllowed = true;

        #region NormalGame

        Debug.Log("Normal Game Started");
        scoreModifier = 1;
        // GameRunning stays false while ClearGame destroys the previous run's vehicles, and is set
        // true again once counters and UI are reset.
        GameRunning = false;

        ClearGame();
        lastSpawnTime = 0;
        timeSinceRunStart = 0;
        score = 0;
        scoreUI.text = "0";

        canContiniue = true;

        UiManager.instance.UpdateAllUi();

        GameRunning = true;

        //Start Stuff
        PowerUpManager.instance.StartSpawner();
        startBtn.gameObject.SetActive(false);

        // GetInt returns 0 for a missing key, so the objectives animation plays only once LaneTut
        // holds a nonzero value.
        int friendlyLaunch = PlayerPrefs.GetInt("LaneTut") == 0 ? 1 : 0;
        if (friendlyLaunch == 0)
        {
            ShowObjectivesAnim();
        }

        for (int i = 0; i < lanes.Count; i++)
        {
            lanes[i].GameStart();
        }

        loseScreen.SetActive(false);

        if (GameStart != null)
        {
            GameStart();
        }

        #endregion
    }

    /// <summary>
    /// The crash already credited the run's coins once, so adding coinsCollected again doubles
    /// them; canDoubleCoins is cleared before the report is shown.
    /// </summary>
    public void DoubleCoins()
    {
        keepPlayingGo.SetActive(false);
        DoubleCoinsGo.SetActive(false);

        PlayerScript.instance.playerData.currency += currentRun.coinsCollected;
        canDoubleCoins = false;

        ShowRunReport();
    }

    /// <summary>
    /// Freezes the run and credits only the coins not yet awarded. The continue prompt appears only
    /// while canContiniue is set and the score is at least 1500; otherwise the report follows after
    /// 0.5 scaled seconds through Invoke.
    /// </summary>
    public void CollisionDetected(GameObject _drone, GameObject _car)
    {
        GameRunning = false;

        CameraShake();
        currentRun.score = this.score;
        crashedDrone = _drone;
        crashedCar = _car;

        GameRunning = false;

        PlayerScript.instance.playerData.currency += currentRun.coinsCollected - alreadyAwardedCoins;
        alreadyAwardedCoins = currentRun.coinsCollected;

        if (canContiniue && score >= 1500)
        {
            keepPlayingGo.SetActive(true);
            DoubleCoinsGo.SetActive(false);
        }
        else
        {
            Invoke("ShowRunReport", 0.5f);
        }

        PowerUpManager.instance.isAllowed = false;
    }

    /// <summary>
    /// Only a strictly higher score is saved locally, to the cloud and to the leaderboard, where
    /// the cast to long drops the fraction.
    /// </summary>
    public void CheckifNewRecord()
    {
        if (score > PlayerScript.instance.playerData.highScore)
        {
            highScoreAnim.SetTrigger("TriggerHS");
            PlayerScript.instance.playerData.highScore = score;
            PlayerScript.instance.SaveLocalGameData();
            PlayerScript.instance.SaveToCloud();
            PlayerScript.AddScoreToLeaderboard("LEADERBOARD_HIGH_SCORE_ID", (long) score);
        }
    }

    #region RunReport

    /// <summary>
    /// When the current rank's objectives are all done, the rank-up sequence runs instead of the
    /// end path; ForceRunReport hides that sequence's continue button and hint, then runs the same
    /// end steps, UI 5 and GameEnd.
    /// </summary>
    public void ShowRunReport()
    {
        DoubleCoinsGo.SetActive(false);
        keepPlayingGo.SetActive(false);
        resetLVL = true;

        if (CheckRankUp())
        {
            StartRankUpRoutine();
        }
        else
        {
            CheckifNewRecord();
            DoubleCoinsGo.SetActive(false);
            keepPlayingGo.SetActive(false);
            UnityEngine.Debug.Log("Game End");
            startBtn.gameObject.SetActive(true);
            UiManager.instance.OpenUi(5);
            GameEnd.Invoke();
        }
    }

    public void ForceRunReport()
    {
        var obws = objectiveWindowAnim.GetComponentInChildren<ObjectiveWindowScript>();
        obws.ContinueBtn(false);
        obws.hintText.SetActive(false);
        HideObjectivesStatic();
        CheckifNewRecord();
        DoubleCoinsGo.SetActive(false);
        keepPlayingGo.SetActive(false);
        UnityEngine.Debug.Log("Game End");
        startBtn.gameObject.SetActive(true);
        UiManager.instance.OpenUi(5);
        GameEnd.Invoke();
    }

    /// <summary>
    /// The last difficulty is restored before StartGame, so the new run's snapshot reads the
    /// restored values. The interstitial ad shows only once 180 seconds have passed since the level
    /// loaded.
    /// </summary>
    public void RunEnd(bool startGame)
    {
        difficultys[difficultys.Count - 1] = lastDiff;
        AdmobService.instance.GetRewardAd();

        if (startGame)
        {
            StartGame();
        }

        if (this.score > PlayerScript.instance.playerData.highScore)
        {
            PlayerScript.instance.playerData.highScore = this.score;
            PlayerScript.instance.SaveLocalGameData();
            PlayerScript.instance.SaveToCloud();
            PlayerScript.AddScoreToLeaderboard("LEADERBOARD_HIGH_SCORE_ID", (long) this.score);
        }

        PlayerScript.instance.SaveLocalGameData();
        PlayerScript.instance.SaveToCloud();

        if (Time.timeSinceLevelLoad >= 180)
        {
            AdmobService.instance.ShowInterstitialAd();
        }
    }

    #endregion

    /// <summary>
    /// Resumes the crashed run. canContiniue is cleared so a run gets one continue, the crashed
    /// objects are removed, and GeneralUnpause holds the game at timeScale 0 for a three-second
    /// countdown before play resumes.
    /// </summary>
    public void KeepPlaying()
    {
        GameRunning = true;
        PowerUpManager.instance.isAllowed = true;

        keepPlayingGo.SetActive(false);
        DoubleCoinsGo.SetActive(false);

        canDoubleCoins = true;

        Destroy(crashedDrone);
        Destroy(crashedCar);

        canContiniue = false;
        canDoubleCoins = true;

        // Uses >= here, unlike CheckifNewRecord, and sets the high score without saving player
        // data.
        if (score >= PlayerScript.instance.playerData.highScore)
        {
            PlayerScript.instance.playerData.highScore = this.score;
            PlayerScript.AddScoreToLeaderboard("LEADERBOARD_HIGH_SCORE_ID", (long) this.score);
        }

        Debug.Log("Keep Playing");

        GameRunning = true;

        startBtn.gameObject.SetActive(false);

        loseScreen.SetActive(false);
        UiManager.instance.OpenUi(4);

        if (GameStart != null)
        {
            GameStart();
        }

        GeneralUnpause();
    }

    /// <summary>
    /// Vehicles in lane lists are flagged with gameEnd before being destroyed; the
    /// FindObjectsOfType sweep then removes any active vehicle not held by a lane.
    /// </summary>
    public void ClearGame()
    {
        for (int x = 0; x < lanes.Count; x++)
        {
            for (int i = 0; i < lanes[x].vehicleList.Count; i++)
            {
                if (lanes[x].vehicleList[i] != null)
                {
                    lanes[x].vehicleList[i].GetComponent<VehicleScript>().gameEnd = true;
                    Destroy(lanes[x].vehicleList[i].gameObject);
                }
            }
        }

        VehicleScript[] carsOutsideList = FindObjectsOfType<VehicleScript>();
        foreach (VehicleScript c in carsOutsideList)
        {
            Destroy(c.gameObject);
        }

        if (scoreables.Count > 0)
        {
            foreach (GameObject g in scoreables)
            {
                Destroy(g);
            }
        }
    }

    /// <summary>
    /// Ignored when no run is going. Setting timeScale to 0 stops scaled time, so Update's run
    /// clock and every WaitForSeconds wait stand still.
    /// </summary>
    public void Pause()
    {
        if (GameRunning)
        {
            ShowObjectivesStatic();

            IsPaused = true;
            unpauseCounter.gameObject.SetActive(false);
            UiManager.instance.OpenUi(6);
            Time.timeScale = 0;
            resumeBtnGo.SetActive(true);
        }
    }

    public void UnPause()
    {
        StartCoroutine(UnPauseRoutine());
    }

    /// <summary>
    /// Counts down with realtimeSinceStartup because scaled time is frozen. F0 rounds the
    /// remainder: t 0 shows 3, t 0.6 shows 2 and t 2.6 shows 0, and the loop ends at 3 seconds.
    /// </summary>
    private IEnumerator UnPauseRoutine()
    {
        IsPaused = true;
        unpauseCounter.gameObject.SetActive(false);
        Time.timeScale = 0;
        resumeBtnGo.SetActive(false);

        unpauseCounter.gameObject.SetActive(true);
        unPauseOverlay.SetActive(true);

        float startTime = Time.realtimeSinceStartup;
        Debug.Log("Pause Started counting");
        for (float t = 0f; t < 3; t = Time.realtimeSinceStartup - startTime)
        {
            unpauseCounter.text = (3f - t).ToString("F0");
            // Yielding 0 waits one frame; frames keep running while timeScale is 0.
            yield return 0;
        }

        Debug.Log("Pause Ended counting");

        Time.timeScale = 1;

        unPauseOverlay.SetActive(false);
        UiManager.instance.OpenUi(4);
        IsPaused = false;
        HideObjectivesStatic();
    }

    /// <summary>
    /// Runs only while GameRunning is true, which KeepPlaying sets before calling this.
    /// </summary>
    public void GeneralUnpause()
    {
        if (GameRunning)
        {
            StartCoroutine(GeneralUnpauseRoutine());
        }
    }

    /// <summary>
    /// Same real-time countdown as UnPauseRoutine, but it opens UI 6 first and hides the counter
    /// once the countdown ends.
    /// </summary>
    private IEnumerator GeneralUnpauseRoutine()
    {
        GameRunning = true;

        Debug.Log("Unpausing");
        IsPaused = true;
        UiManager.instance.OpenUi(6);
        Time.timeScale = 0;

        Debug.Log("Unpausing");

        unpauseCounter.gameObject.SetActive(true);
        unPauseOverlay.SetActive(true);

        resumeBtnGo.SetActive(false);

        float startTime = Time.realtimeSinceStartup;
        for (float t = 0f; t < 3; t = Time.realtimeSinceStartup - startTime)
        {
            unpauseCounter.text = (3f - t).ToString("F0");
            yield return 0;
        }

        Time.timeScale = 1;
        unPauseOverlay.SetActive(false);
        unpauseCounter.gameObject.SetActive(false);
        unpauseCounter.gameObject.SetActive(false);

        UiManager.instance.OpenUi(4);
        IsPaused = false;
        HideObjectivesStatic();
    }

    private void PlayMusic()
    {
    }

    /// <summary>
    /// Score as a fraction of maxDiffScore, not clamped: 5000 of 10000 gives 0.5 and 15000 gives
    /// 1.5.
    /// </summary>
    public float GetDifficulty()
    {
        return score / maxDiffScore;
    }

    void OnApplicationQuit()
    {
        AnalyticsManager.LogEventInt("Session_Runs", "Total_Runs", runNum);
    }

    /// <summary>
    /// Each check is independent, so a score of 55000 unlocks all four score achievements in one
    /// call.
    /// </summary>
    public void CheckAchievements()
    {
        if (score >= 10000)
        {
            PlayerScript.UnlockAchievement("ACHIEVEMENT_SCORE_10000_ID");
        }

        if (score >= 20000)
        {
            PlayerScript.UnlockAchievement("ACHIEVEMENT_SCORE_20000_ID");
        }

        if (score >= 30000)
        {
            PlayerScript.UnlockAchievement("ACHIEVEMENT_SCORE_30000_ID");
        }

        if (score >= 50000)
        {
            PlayerScript.UnlockAchievement("ACHIEVEMENT_SCORE_50000_ID");
        }

        if (currentRun.coinsCollected >= 50)
        {
            PlayerScript.UnlockAchievement("ACHIEVEMENT_COINS_50_ID");
        }

        if (currentRun.collectedPowerups >= 10)
        {
            PlayerScript.UnlockAchievement("ACHIEVEMENT_POWERUPS_10_ID");
        }

        if (currentRun.triggeredEvents >= 5)
        {
            PlayerScript.UnlockAchievement("ACHIEVEMENT_EVENTS_5_ID");
        }

        if (currentRun.laneStopedWithCars >= 5)
        {
            PlayerScript.UnlockAchievement("ACHIEVEMENT_LANE_STOPS_5_ID");
        }

        if (currentRun.boostUsed >= 5)
        {
            PlayerScript.UnlockAchievement("ACHIEVEMENT_BOOST_5_ID");
        }
    }

    #region FinishAnims

    public void FinishAnimations()
    {
        StartCoroutine(StopAnimations());
    }

    /// <summary>
    /// The StopAnim flag is held for three scaled seconds and then released.
    /// </summary>
    private IEnumerator StopAnimations()
    {
        UiManager.instance.rewardAnim.SetBool("StopAnim", true);
        highScoreAnim.SetBool("StopAnim", true);

        yield return new WaitForSeconds(3);

        UiManager.instance.rewardAnim.SetBool("StopAnim", false);
        highScoreAnim.SetBool("StopAnim", false);
    }

    #endregion

    /// <summary>
    /// Only the first three goals of the current rank map to the objective flags. Flags are only
    /// ever set true here, and RankUp clears them; this runs on every multi-argument AddScore call.
    /// </summary>
    public void CheckObjectives()
    {
        //Marks completed objectives on the player data
        Debug.Log("Checking Objectives");
        if (rs.ranks[ps.playerData.rank - 1].goals.Count > 0)
            for (int i = 0; i < rs.ranks[ps.playerData.rank - 1].goals.Count; i++)
            {
                if (rs.ranks[ps.playerData.rank - 1].goals[i].IsAchieved())
                {
                    if (i == 0)
                    {
                        ps.playerData.objective1 = true;
                    }

                    if (i == 1)
                    {
                        ps.playerData.objective2 = true;
                    }

                    if (i == 2)
                    {
                        ps.playerData.objective3 = true;
                    }
                }
            }
    }

    public void ShowObjectiveRankUp()
    {
        StartCoroutine(RankUpRoutine());
    }

    /// <summary>
    /// Blocks input with the overlay and shows the objective window. After two frames it triggers
    /// RemoveObjective on each child 0.05 seconds apart, applies the rank-up while playerData.rank
    /// still holds the old rank, waits two seconds for the new objectives, paces 0.1 seconds per
    /// child, then shows the continue button and hint.
    /// </summary>
    public IEnumerator RankUpRoutine()
    {
        unPauseOverlay.SetActive(true);
        ObjectiveWindowScript obws = objectiveWindowAnim.GetComponentInChildren<ObjectiveWindowScript>();
        ShowObjectivesStatic();
        GameObject container = objectiveWindowAnim.GetComponent<ObjectiveWindowScript>().objectiveContainer;
        Debug.Log("Child Count : " + container.transform.childCount);
        yield return null;
        yield return null;
        Debug.Log("Objective Window Children : " + container.transform.childCount);

        for (int i = 0; i < container.transform.childCount; i++)
        {
            Debug.Log("i Is : " + i);
            container.transform.GetChild(i).GetComponent<Animator>().SetTrigger("RemoveObjective");
            yield return new WaitForSeconds(.05f);
        }

        RankUp(PlayerScript.instance.playerData.rank);
        rankedUp = true;

        yield return new WaitForSeconds(2);

        obws.RemoveOldAnimateNewObjectives();

        for (int i = 0; i < container.transform.childCount; i++)
        {
            yield return new WaitForSeconds(.1f);
        }

        obws.ContinueBtn(true);
        obws.hintText.SetActive(true);
    }

    public void ObjectiveComplete(string desc)
    {
        objectiveDoneAnim.SetTrigger("ObjectiveDone");
        objectiveDoneText.text = desc;
    }

    public void ShowObjectivesStatic()
    {
        objectiveWindowAnim.SetBool("ObjectiveState", true);
    }

    public void HideObjectivesStatic()
    {
        objectiveWindowAnim.SetBool("ObjectiveState", false);
    }

    /// <summary>
    /// Turning the animator off while the container is switched off and on again re-runs the
    /// container children's OnDisable and OnEnable, then animation resumes.
    /// </summary>
    public void ForceObjectiveWindowRefresh()
    {
        objectiveWindowAnim.enabled = false;
        objectiveWindowAnim.GetComponent<ObjectiveWindowScript>().objectiveContainer.SetActive(false);
        objectiveWindowAnim.GetComponent<ObjectiveWindowScript>().objectiveContainer.SetActive(true);
        objectiveWindowAnim.enabled = true;
    }

    public void ShowObjectivesAnim()
    {
        objectiveWindowAnim.SetTrigger("GameStart");
    }

    /// <summary>
    /// True only when the current rank's own CheckObjectives reports every objective done.
    /// </summary>
    public bool CheckRankUp()
    {
        Debug.Log("Starting Rank Up Checks");

        if (rs.ranks[ps.playerData.rank - 1].CheckObjectives())
        {
            return true;
        }

        //If not continue to run report
        return false;
    }

    public void StartRankUpRoutine()
    {
        StartCoroutine(RankUpRoutine());
    }

    /// <summary>
    /// The parameter is the rank before the increment, so rank 3 nullifies ranks[2]'s goals,
    /// applies ranks[2]'s reward and leaves the player at rank 4. Coin and score multiplier rewards
    /// replace the stored value rather than stack, and coin amounts are rounded to an int.
    /// </summary>
    public void RankUp(int currentRank)
    {
        var window = objectiveWindowAnim.GetComponentInChildren<ObjectiveWindowScript>();
        Rank rank = rs.ranks[PlayerScript.instance.playerData.rank - 1];
        window.SetRewardAnim(rank.rewardText, rank.rewardSprite);
        window.objectiveRewardAnim.SetTrigger("ObjectiveAwarded");

        ps.playerData.objective1 = false;
        ps.playerData.objective2 = false;
        ps.playerData.objective3 = false;

        AnalyticsManager.LogEventInt("RankedUp", "Item_Name", ps.playerData.rank);
        AnalyticsManager.LogEventString("RankObjectives_Complete");

        ps.playerData.rank++;
        //Nullify current rank goals
        foreach (var goal in rs.ranks[currentRank - 1].goals)
        {
            goal.NullifyValue();
        }
        
        NullifyPlayerGoalNumbers();

        switch (rs.ranks[currentRank - 1].rewardType)
        {
            case Rank.RewardType.None:
                break;
            case Rank.RewardType.Coins:
                ps.AddCoins(Mathf.RoundToInt(rs.ranks[currentRank - 1].amount));
                break;
            case Rank.RewardType.CoinMultiplier:
                ps.playerData.coinMultiplier = rs.ranks[currentRank - 1].amount;
                break;
            case Rank.RewardType.ScoreMultiplier:
                ps.playerData.scoreMultiplier = rs.ranks[currentRank - 1].amount;
                break;
            case Rank.RewardType.UnlockCar:
                PowerUpManager.instance.UnlockCar(rs.ranks[currentRank - 1].itemNum);
                break;
            default:
                break;
        }

        ps.SaveLocalGameData();
    }

    /// <summary>
    /// Raw addition with no multipliers, UI update, event roll or zone check.
    /// </summary>
    public void AddScore(float num)
    {
        score += num;
    }

    /// <summary>
    /// Resets the objective flags and the lifetime progress counters kept on the player data after
    /// a rank-up.
    /// </summary>
    private void NullifyPlayerGoalNumbers()
    {
        var ps = PlayerScript.instance;
        ps.playerData.objective1 = false;
        ps.playerData.objective2 = false;
        ps.playerData.objective3 = false;
        
        ps.playerData.powerupsCollected = 0;
        ps.playerData.survivedTotalEvents = 0;
        ps.playerData.maxZoneReached = 0;
        ps.playerData.totalCoinsCollected = 0;
        ps.playerData.totalCars = 0;

    }

    //Zone Generation
    private void GetZone(int difficulty)
    {
        // Past the last entry, the last difficulty is reused with its thresholds raised by 70 cars
        // and 10000 score per call: with 3 entries, difficulty 4 uses index 2. The chosen preset
        // container needs at least one child for GetChild to succeed.
        if (difficulty > difficultys.Count - 1)
        {
            difficultys[difficultys.Count - 1].carThreshold += 70;
            difficultys[difficultys.Count - 1].scoreThreshold += 10000;
            difficulty = difficultys.Count - 1;
        }

        Debug.Log("New Zone   Difficulty : " + difficulty);

        if (currentPreset)
        {
            currentPreset.SetActive(false);
        }

        currentPreset = difficultys[difficulty].presetContainer.transform
            .GetChild(Random.Range(0, difficultys[difficulty].presetContainer.transform.childCount)).gameObject;

        currentPreset.SetActive(true);
        currentRun.collectedInZone = 0;
        currentRun.didBoostInZone = false;
    }

    /// <summary>
    /// Needs the score threshold, the car threshold and the cooldown time all met. On success it
    /// blocks the next check until the powerup time plus cooldown have passed: at level time 100,
    /// with 10 and 20, until 130.
    /// </summary>
    private bool CanGoNextZone()
    {
        bool canGo = false;
        // Past the last difficulty the final entry holds the thresholds, as in GetZone.
        int difficulty = currentDifficulty > difficultys.Count - 1 ? difficultys.Count - 1 : currentDifficulty;
        if (score >= difficultys[difficulty].scoreThreshold &&
            currentRun.totalCarsThisRun >= difficultys[difficulty].carThreshold &&
            Time.timeSinceLevelLoad >= lastZoneSwitchTime)
        {
            lastZoneSwitchTime = Time.timeSinceLevelLoad + zonePowerupInGameTime + zoneSwitchCoolDown;
            canGo = true;
        }
        else
        {
            Debug.Log("CanGoNextZone Is False     Score  :  " + difficultys[difficulty].scoreThreshold + "/" +
                      score + "   Cars : " + difficultys[difficulty].carThreshold + "/" +
                      currentRun.totalCarsThisRun + "  Time : " + Time.timeSinceLevelLoad + "/" + lastZoneSwitchTime);
        }

        return canGo;
    }

    /// <summary>
    /// A new iterator is created in both branches because a stopped or finished iterator cannot
    /// restart from the beginning; stopping the old one keeps a single warning sequence running.
    /// </summary>
    public void SpawnNextZonePowerup()
    {
        if (CanGoNextZone())
        {
            Debug.Log("Starting Powerup spawn Routine");

            if (ZonePowerupSpawn == null)
            {
                ZonePowerupSpawn = StartNextZonePowerupSpawn();
            }
            else
            {
                StopCoroutine(ZonePowerupSpawn);
                ZonePowerupSpawn = StartNextZonePowerupSpawn();
            }

            StartCoroutine(ZonePowerupSpawn);
        }
        else
        {
            Debug.Log("Not Ready to transition to next zone");
        }
    }

    /// <summary>
    /// The spawn location is chosen first so the warning plays where the powerup will appear. The
    /// effect is listed in garbageList so CleanGarbage removes it if this is stopped during the
    /// wait; otherwise it is destroyed two seconds after its particles stop.
    /// </summary>
    public IEnumerator StartNextZonePowerupSpawn()
    {
        Debug.Log("Spawning warning go.");
        PowerUpManager pm = PowerUpManager.instance;
        pm.PresetNextSpawnLocation();

        GameObject warningGo = Instantiate(zonePowerupWarningGo);
        garbageList.Add(warningGo);
        ParticleSystem ps = warningGo.GetComponent<ParticleSystem>();
        ps.Play();
        warningGo.transform.position = pm.nextZoneVector3;

        yield return new WaitForSeconds(zonePowerupWarningTime);

        pm.SpawnNextZonePowerup();
        ps.Stop();
        Destroy(warningGo, 2);
    }


    /// <summary>
    /// A new transition replaces any transition still running.
    /// </summary>
    public void NextDifficulty(GameObject hitCar)
    {
        if (ZoneTransition != null)
        {
            StopCoroutine(ZoneTransition);
        }

        ZoneTransition = NextDifficultyRoutine(hitCar);
        StartCoroutine(ZoneTransition);
    }

    /// <summary>
    /// Removes every active obstacle and every vehicle except the car that triggered the
    /// transition.
    /// </summary>
    private void DestroyAllObjects(GameObject hitCar)
    {
        ObstacleScript[] drones = FindObjectsOfType<ObstacleScript>();

        foreach (ObstacleScript o in drones)
        {
            Destroy(o.gameObject);
        }

        VehicleScript[] vehicles = FindObjectsOfType<VehicleScript>();
        foreach (VehicleScript v in vehicles)
        {
            if (v.gameObject != hitCar)
                Destroy(v.gameObject);
        }
    }

    /// <summary>
    /// Lanes are marked not ready while the zone changes. The wait lasts one transition clip before
    /// the new preset, and two clips after, before objectives are rechecked.
    /// </summary>
    public IEnumerator NextDifficultyRoutine(GameObject hittingCar)
    {
        transitionAnimator.SetTrigger("Trigger");

        DestroyAllObjects(hittingCar);


        foreach (LaneScript l in lanes)
        {
            l.isReady = false;
        }

        // The trigger switches state at the animator's next update, so the transition clip's
        // length is read a frame later.
        yield return null;
        float transitionTime = transitionAnimator.GetCurrentAnimatorStateInfo(0).length;

        //Wait for the transition animation
        for (float i = 0; i < transitionTime; i += Time.deltaTime)
        {
            yield return null;
        }

        // Increments currentDifficulty before loading, and DeclareZone shows one more: difficulty
        // 1 is announced as Zone 2, so zone 1 is difficulty 0.
        GetZone(currentDifficulty += 1);

        if (currentDifficulty != 0)
        {
            DeclareZone(currentDifficulty + 1);
        }


        yield return null;
        
        CleanGarbage();

        Vector3 carDestination = GetClosestLanePos(hittingCar);

        // Cleared a second time to catch anything spawned while the transition ran.
        DestroyAllObjects(hittingCar);

        // The add pass replaces the closest lane's vehicle list with one holding only this car and
        // calls GoLane on that lane.
        hittingCar.transform.position = GetClosestLanePos(hittingCar, true);

        foreach (LaneScript l in lanes)
        {
            l.isReady = true;
        }


        for (float i = 0; i < transitionTime * 2; i += Time.deltaTime)
        {
            yield return null;
        }

        CheckObjectives();
    }

    /// <summary>
    /// Only lanes closer than 200 units count, and strict comparison keeps the first of equally
    /// close lanes; with none in range it returns Vector3.zero.
    /// </summary>
    private Vector3 GetClosestLanePos(GameObject go)
    {
        float closestDist = 200;
        Vector3 closestPos = new Vector3();
        foreach (LaneScript l in lanes)
        {
            if (Vector3.Distance(go.transform.position, l.transform.position) < closestDist)
            {
                closestDist = Vector3.Distance(go.transform.position, l.transform.position);
                closestPos = l.transform.position;
            }
        }

        return closestPos;
    }

    /// <summary>
    /// Same nearest-lane search as the single-argument overload; with no lane in range, or a
    /// GameObject without VehicleScript, nothing is added.
    /// </summary>
    private Vector3 GetClosestLanePos(GameObject go, bool add)
    {
        float closestDist = 200;
        Vector3 closestPos = new Vector3();
        LaneScript closestLane = null;
        foreach (LaneScript l in lanes)
        {
            if (Vector3.Distance(go.transform.position, l.transform.position) < closestDist)
            {
                closestDist = Vector3.Distance(go.transform.position, l.transform.position);
                closestPos = l.transform.position;
                closestLane = l;
            }
        }

        if (add && closestLane)
        {
            Debug.Log("Trying to add Car to lane");
            if (go.GetComponent<VehicleScript>() != null)
            {
                closestLane.vehicleList = new List<VehicleScript>();
                Debug.Log("Car Should be in lane script");
                closestLane.vehicleList.Add(go.GetComponent<VehicleScript>());
                go.GetComponent<VehicleScript>().ls = closestLane;
                closestLane.GoLane();
            }
        }

        return closestPos;
    }

    /// <summary>
    /// Reloads zone 0 only when a run report has been shown since the last restart.
    /// </summary>
    public void RestartLevel()
    {
        if (resetLVL)
        {
            GetZone(0);
            resetLVL = false;
        }
    }

    #region CleanUp

    /// <summary>
    /// Null entries are skipped.
    /// </summary>
    private void CleanGarbage()
    {
        if (garbageList.Count > 0)
        {
            foreach (GameObject g in garbageList)
            {
                if (g != null)
                {
                    Destroy(g);
                }
            }
        }
    }

    #endregion

    /// <summary>
    /// Adds raw points like the single-argument AddScore.
    /// </summary>
    public void DebugAddScoreScore(float num)
    {
        score += num;
    }

    /// <summary>
    /// The parameter shadows the zoneNum field, which stays unchanged.
    /// </summary>
    void DeclareZone(int zoneNum)
    {
        zoneTextAnim.SetTrigger("Trigger");
        zoneTextObj.text = "Zone " + zoneNum;
    }
}
