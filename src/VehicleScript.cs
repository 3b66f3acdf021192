/*
 * Moves one car along its lane and scores it once it passes y = 8. Start orients the graphic for
 * downward lanes, may tint it, finds its effects and applies the current shield state. Each frame
 * while the game runs, Update moves or brakes it depending on isMoving, which other code sets;
 * upward cars ramp from 0 to speed in a coroutine and then drive at full speed, downward cars
 * drive at constant speed. Braking and accelerating cancel each other's coroutine through the
 * routine and flag fields. A finished or destroyed car removes itself from its lane's lists.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class VehicleScript : MonoBehaviour {
    public bool gameEnd;
    [HideInInspector] public bool isMoving = true;
    [HideInInspector] public ObstacleScript.ColorEnum colorEnum;
    public float speed;
    [SerializeField] private float brakeTime;
    [SerializeField] private List<AudioClip> audioList;
    bool isActive = true;
    [SerializeField] AudioClip coinSound;
    [SerializeField] AudioClip scoreClip;

    [SerializeField] private GameObject floatingNumberPrefab;
    public float carMultiplier = 1;
    /// <summary>
    /// Score shown when the route finishes, scaled by GameManager.scoreModifier; the shop shows it
    /// minus 100 as the car's bonus.
    /// </summary>
    public float value = 1;
    [HideInInspector] public LaneScript ls;
    [HideInInspector] public LaneScript.Direction direction;
    [HideInInspector] public bool isShielded = false;
    [SerializeField] GameObject shieldGo;
    [SerializeField] GameObject scoreFxGo;
    [SerializeField] GameObject boostFxGo;
    [HideInInspector] public SpriteRenderer carGraphic;
    private ParticleSystem scoreFx;
    private SpriteRenderer sr;
    private GameManager gm;
    private WeatherManager wm;
    /// <summary>
    /// Seconds the acceleration ramp takes; Boost sets it to 0 for its duration so a ramp started
    /// then ends at once.
    /// </summary>
    [SerializeField] private float maxSpeedTime = 1;
    private IEnumerator brakeRoutine;
    private IEnumerator accelerationRoutine;
    bool isBraking = false;
    bool isAccelerating = false;
    bool isMaxSpeed = false;
    float currentSpeed;
    TutorialManager tm;
    AudioSource aud;
    /// <summary>
    /// Keeps RouteFinished to one call per car, since the car can keep driving past y = 8 until it
    /// is destroyed.
    /// </summary>
    bool routeFinished = false;
    bool isBoosting = false;
    private void Start() {
        GameManager.GameEnd += GameEnd;
        var randomClip = Random.Range(0, audioList.Count);
        aud = GetComponent<AudioSource>();
        wm = WeatherManager.instance;
        gm = GameManager.instance;
        tm = TutorialManager.instance;

        // Cars in DOWN lanes turn their first child half a turn so the graphic faces the way they
        // drive.
        if (direction == LaneScript.Direction.DOWN) {
            transform.GetChild(0).transform.Rotate(new Vector3(0, 0, 180));
        }
        //SPAWN COLORS
        sr = GetComponentInChildren<SpriteRenderer>();
        if (gm.useColors) {
            // Integer Random.Range excludes the upper bound, so this casts 1 or 2 to the color
            // enum; only BLUE and GREEN change the tint.
            colorEnum = (ObstacleScript.ColorEnum)Random.Range(1, 3);
            switch (colorEnum) {
                case ObstacleScript.ColorEnum.NONE:
                    break;
                case ObstacleScript.ColorEnum.BLUE:
                    sr.color = Color.blue;
                    break;
                case ObstacleScript.ColorEnum.GREEN:
                    sr.color = Color.green;
                    break;
                default:
                    break;
            }
        }

        //END OF SPAWN COLORS 
        scoreFxGo = scoreFxGo == null ? transform.Find("ScoreFx").gameObject : scoreFxGo;
        scoreFx = scoreFxGo.GetComponent<ParticleSystem>();
        scoreFx.Stop();
        boostFxGo = boostFxGo == null ? transform.Find("BoostFx").gameObject : boostFxGo;
        boostFxGo.GetComponent<ParticleSystem>().Stop();
        shieldGo = shieldGo ?? transform.Find("Shield").gameObject;
        if (PowerUpManager.instance.shieldActive) {
            ShieldState(true);
        } else {
            ShieldState(false);
        }

        // If several children carry the Graphic tag, the last one is kept.
        for (int i = 0; i < transform.childCount; i++) {
            if (transform.GetChild(i).CompareTag("Graphic")) {
                carGraphic = transform.GetChild(i).GetComponent<SpriteRenderer>();
            }
        }
        TutorialManager.instance.LaneTutorial();
    }
    void Update() {
        // After RouteFinished clears isActive the car still updates while isMoving is true, so it
        // keeps driving during its 2 second destroy delay.
        if (isActive || isMoving) {
            if (gm.GameRunning) {
                if (isMoving) {
                    MoveTowardsDirection();
                } else {
                    BrakeLogic();
                }


                if (transform.position.y > 8 && !routeFinished) {
                    RouteFinished();
                }
                // While the score multiplier runs, the score effect's sprite alpha follows
                // PowerUpManager.carAlpha and its particles keep playing; otherwise they stop.
                if (gm.scoreMultiplierActive) {
                    SpriteRenderer srFP = scoreFxGo.GetComponent<SpriteRenderer>();
                    Color col = srFP.color;
                    col.a = PowerUpManager.instance.carAlpha;
                    srFP.color = col;
                    if (scoreFx.isPlaying == false) {
                        scoreFx.Play();
                    }
                } else {
                    scoreFx.Stop();
                }

                if (shieldGo.activeInHierarchy) {
                    SpriteRenderer srFP = shieldGo.GetComponent<SpriteRenderer>();
                    Color col = srFP.color;
                    col.a = PowerUpManager.instance.carAlpha;
                    srFP.color = col;

                }
            }
        }
    }

    /// <summary>
    /// Counts the car in the player's lifetime total and in the current run, shows its floating
    /// score, plays the score clip at full volume and leaves both of its lane's lists before the
    /// delayed Destroy.
    /// </summary>
    public void RouteFinished() {
        PlayerScript.instance.playerData.totalCars++;
        SpawnValueText();
        transform.Translate(Vector2.up * Time.deltaTime * 2);
        gm.currentRun.totalCarsThisRun++;
        aud.volume = 1;
        aud.clip = scoreClip;
        aud.Play();

        ls.vehicleList.Remove(this);
        ls.carsInsideTrigger.Remove(this);
        isActive = false;
        routeFinished = true;
        Destroy(this.gameObject, 2);
    }

    /// <summary>
    /// The number is value times GameManager.scoreModifier, e.g. 2 × 1.5 shows 3. As the canvas's
    /// first child it is drawn under the other children, and it is destroyed after the length of
    /// the clip playing on its Animator's first layer.
    /// </summary>
    private void SpawnValueText() {
        if (floatingNumberPrefab) {
            GameObject go = Instantiate(floatingNumberPrefab, GetWorldCanvas());
            go.transform.SetAsFirstSibling();
            go.GetComponent<RectTransform>().position = this.gameObject.transform.position;
            go.GetComponentInChildren<Text>().text = (value * gm.scoreModifier).ToString();
            Destroy(go, go.GetComponent<Animator>().GetCurrentAnimatorClipInfo(0)[0].clip.length);

        }
    }
    private Transform GetWorldCanvas() {
        // Returns the last Canvas tagged WorldCanvas, or null when there is none.
        Transform wc = null;
        foreach (Canvas canvas in FindObjectsOfType<Canvas>()) {
            if (canvas.CompareTag("WorldCanvas")) {
                wc = canvas.transform;
            }
        }
        return wc;
    }

    /// <summary>
    /// Called every running frame while isMoving. It cancels any brake, and for UP lanes starts the
    /// ramp only when no ramp exists and none is flagged; during the ramp the coroutine does the
    /// moving, and once isMaxSpeed is set this method moves the car at full speed.
    /// </summary>
    public void MoveTowardsDirection() {
        isBraking = false;
        //If the car is currently braking, stop the coroutine.
        if (brakeRoutine != null) {
            StopCoroutine(brakeRoutine);
            brakeRoutine = null;
        }

        if (direction == LaneScript.Direction.UP) {
            if (accelerationRoutine == null && isAccelerating == false) {
                currentSpeed = speed;
                accelerationRoutine = Accelerate();
                StartCoroutine(accelerationRoutine);
            } else {
                if (isMaxSpeed) {
                    currentSpeed = speed;
                    transform.Translate(Vector2.up * Time.deltaTime * speed);
                }
            }
        } else if (direction == LaneScript.Direction.DOWN) {

            // DOWN lanes have no ramp and move at speed from the first frame.
            transform.Translate(Vector2.down * Time.deltaTime * speed);
        }
    }
    /// <summary>
    /// Lerps speed from 0 to speed over maxSpeedTime seconds, moving the car and raising the engine
    /// volume with it; e.g. speed 4 and maxSpeedTime 1 give 2 units a second at volume 0.5 after
    /// half a second. t keeps advancing while GameRunning is false, but nothing moves then.
    /// accelerationRoutine and isAccelerating stay set afterwards, so the ramp reruns only after a
    /// brake clears them.
    /// </summary>
    private IEnumerator Accelerate() {
        AudioSource aud = GetComponent<AudioSource>();
        isMaxSpeed = false;
        isBraking = false;
        if (brakeRoutine != null) {
            StopCoroutine(brakeRoutine);
            brakeRoutine = null;
        }
        isAccelerating = true;
        float t = 0f;
        while (t < maxSpeedTime) {
            if (gm.GameRunning) {
                currentSpeed = Mathf.Lerp(0, speed, t / maxSpeedTime);
                if (direction == LaneScript.Direction.UP) {
                    transform.Translate(Vector2.up * Mathf.Lerp(0, speed, t / maxSpeedTime) * Time.deltaTime);
                } else {
                    transform.Translate(Vector2.down * Mathf.Lerp(0, speed, t / maxSpeedTime) * Time.deltaTime);
                }
                aud.volume = t / maxSpeedTime;

            }
            yield return null;
            t += Time.deltaTime;
        }
        currentSpeed = speed;
        isMaxSpeed = true;
    }

    /// <summary>
    /// Starts the brake coroutine once per stop; later frames with isMoving false find it already
    /// set and do nothing.
    /// </summary>
    private void BrakeLogic() {
        if (brakeRoutine == null && isBraking == false) {
            brakeRoutine = BrakeCoroutine();
            StartCoroutine(brakeRoutine);
        } else {
            //Coroutine already exist 
        }
    }

    /// <summary>
    /// Stops the ramp and clears its fields so the next move restarts acceleration from 0;
    /// meanwhile the car stands still because neither Update branch moves it.
    /// </summary>
    public IEnumerator BrakeCoroutine() {
        isMaxSpeed = false;
        isAccelerating = false;

        if (accelerationRoutine != null) {
            StopCoroutine(accelerationRoutine);
            accelerationRoutine = null;
        }
        isBraking = true; 
        isMaxSpeed = false;

        yield return null;
    }

    /// <summary>
    /// Unsubscribes from GameEnd and leaves the lane's lists, which RouteFinished may already have
    /// done.
    /// </summary>
    private void OnDestroy() {
        if (tm == null) {
            tm = TutorialManager.instance;
        }
        StopAllCoroutines();
        GameManager.GameEnd -= GameEnd;

        if (ls.vehicleList.Contains(this)) {
            ls.vehicleList.Remove(this);
        }
        ls.carsInsideTrigger.Remove(this);
    }

    /// <summary>
    /// Finds the Shield child first when the reference is missing, then shows or hides it in step
    /// with isShielded.
    /// </summary>
    public void ShieldState(bool state) {
        isShielded = state;
        if (!shieldGo) {
            shieldGo = transform.Find("Shield").gameObject;
        }
        shieldGo.SetActive(state);
    }

    public void DoubleTapBoost() {
        StartCoroutine(Boost());
    }
    /// <summary>
    /// Multiplies speed by GameManager.doubletapMultiplier for doubleTapDurations seconds, e.g.
    /// speed 4 with multiplier 2 drives at 8, and zeroes maxSpeedTime meanwhile. The run flags and
    /// the effect are set before the isBoosting check, so a repeated tap still records them.
    /// </summary>
    IEnumerator Boost() {
        GameManager.instance.currentRun.didBoost = true;
        GameManager.instance.currentRun.didBoostInZone = true;
        boostFxGo.GetComponent<ParticleSystem>().Play();
        Debug.Log("Boosting Car");
        // A boost while one is running keeps that one, so the speed and ramp saved below are
        // never the boosted ones.
        if (isBoosting) {
            yield break;
        }
        isBoosting = true;
        float tempSpeed = speed;
        float maxSpeedTemp = maxSpeedTime;
        maxSpeedTime = 0;
        speed *= gm.doubletapMultiplier;
        yield return new WaitForSeconds(gm.doubleTapDurations);
        speed = tempSpeed;
        boostFxGo.GetComponent<ParticleSystem>().Stop();
        maxSpeedTime = maxSpeedTemp;
        isBoosting = false;
    }

    /// <summary>
    /// The GameEnd animation trigger fires only if GameManager still reports the game running when
    /// the event is raised.
    /// </summary>
    private void GameEnd() {
        if (gm.GameRunning) {
            Animator anim = GetComponent<Animator>();
            if (anim) {
                anim.SetTrigger("GameEnd");
            }
        }
    }
}
