/*
 * Runs one traffic lane: it spawns cars at its entry end, tracks them, and lets the player hold
 * the lane to stop it or double-tap it to boost its cars. Start adds the lane to GameManager's
 * lane list and moves the trigger toward the entry end. GameStart resets speed and boost, starts
 * whatever coroutine Spawner holds, and adds the player's unlocked car prefabs. Each spawned car
 * stays in carsInsideTrigger until it leaves the trigger, and no new car spawns while that list is
 * non-empty. A tap opens a window of gm.tapDelay seconds: a second tap boosts, and a press still
 * held when the window ends stops the lane until release.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(Collider2D))]
public class LaneScript : MonoBehaviour
{
    /// <summary>
    /// UP spawns at the lowest point of the lane with the trigger 7 units down; DOWN uses the
    /// highest point and 7 units up. Each spawned vehicle gets this value.
    /// </summary>
    public enum Direction
    {
        UP,
        DOWN
    }

    /// <summary>
    /// Holds the spawn coroutine that is running now; StartSpawning swaps in its successor on every
    /// pass, so StopSpawning always reaches the live one.
    /// </summary>
    public IEnumerator Spawner;
    /// <summary>
    /// Drifts over a run: every spawn rerolls it within ±20% of its current value and clamps it to
    /// the GameManager limits, and speed events add to it for a time.
    /// </summary>
    public float carSpeed;
    public float spawnInterval;
    public List<GameObject> carList;
    public List<VehicleScript> vehicleList;
    /// <summary>
    /// Vehicles spawned here that have not yet left the trigger; spawning waits until this is
    /// empty.
    /// </summary>
    public List<VehicleScript> carsInsideTrigger;
    public Direction direction;
    public Collider2D trigger;
    public List<SpriteRenderer> boostArrows;
    /// <summary>
    /// False while the lane is held stopped, which blocks spawning; OnTriggerExit2D also sets it
    /// true.
    /// </summary>
    public bool isReady = true;
    public bool boostReady = true;

    private float delay;
    private GameManager gm;
    private bool doubleTap;
    private IEnumerator doubletapListener;
    private int tapped;
    private bool isPressed;
    private float boostCooldown;
    /// <summary>
    /// Measured on gm.timeSinceRunStart, the same clock BoostArrowLogic reads.
    /// </summary>
    private float timeOfLastBoost;
    /// <summary>
    /// Speed set in the inspector, captured so GameStart can undo the drift from earlier runs.
    /// </summary>
    private float originalSpeed;
    private IEnumerator laneSpeedRoutine;
    private float speedBeforeEvent;
    void Start()
    {
        delay = Random.Range(0.0f, 4f);
        vehicleList = new List<VehicleScript>();


        gm = GameManager.instance;

        // The check keeps a lane from being listed twice.
        if (!gm.lanes.Contains(this))
        {
            gm.lanes.Add(this);
        }

        if (this.direction == Direction.UP)
        {
            trigger.offset = new Vector2(0, -7f);
        }
        else
        {
            trigger.offset = new Vector2(0, 7f);
        }


        boostCooldown = gm.boostRechargeTime;
        originalSpeed = carSpeed;
    }

    void Update()
    {

        BoostArrowLogic();
    }

    public void ResetLane()
    {

    }

    private void BoostArrowLogic()
    {
        if (gm.GameRunning && !boostReady)
        {
            foreach (SpriteRenderer sr in boostArrows)
            {

                Color tempColor = sr.color;

                // Arrows fade back in as the boost recharges, e.g. cooldown 4 s, 1 s after a
                // boost: alpha 0.25.
                tempColor.a = (gm.timeSinceRunStart - timeOfLastBoost) / boostCooldown;

                sr.color = tempColor;

            }
            if (timeOfLastBoost + boostCooldown < gm.timeSinceRunStart && !boostReady)
            {
                boostReady = true;
            }
        }

    }
    public void AddLaneSpeed(float amount, float duration)
    {
        // A new speed event replaces a running one, from the speed held before that one began.
        if (laneSpeedRoutine != null)
        {
            StopCoroutine(laneSpeedRoutine);
            carSpeed = speedBeforeEvent;
        }
        laneSpeedRoutine = AddLaneSpeedRoutine(amount, duration);
        StartCoroutine(laneSpeedRoutine);
    }
    /// <summary>
    /// Saves the base speed, adds the boost, and after duration restores the base speed even if
    /// spawns rerolled carSpeed meanwhile. Example: 5 + 3 gives 8 for duration seconds, then 5.
    /// Clearing the handle tells AddLaneSpeed there is nothing left to undo.
    /// </summary>
    IEnumerator AddLaneSpeedRoutine(float amount, float duration)
    {
        speedBeforeEvent = carSpeed;
        carSpeed += amount;
        yield return new WaitForSeconds(duration);
        carSpeed = speedBeforeEvent;
        laneSpeedRoutine = null;
    }
    public void GameStart()
    {
        // Ends the spawner, any speed event and any tap listener from the previous run, so the
        // handle below is cleared to match.
        StopAllCoroutines();
        laneSpeedRoutine = null;
        carSpeed = originalSpeed;
        boostReady = true;

        foreach (SpriteRenderer sr in boostArrows)
        {
            sr.color = Color.white;
        }

        if (Spawner != null)
        {
            StartCoroutine(Spawner);
        }
        PowerUpManager powerUpManager = PowerUpManager.instance;

        // Makes sure a profile exists before its car list is read.
        if (PlayerScript.instance.playerData == null)
        {
            PlayerScript.instance.CreateNewProfile();
        }

        SaveData data = PlayerScript.instance.playerData;
        if (data.carList != null && data.carList.Count > 0)
        {

            // Matches saved car ids against PowerUpManager entries; CheckCarUsed keeps repeated
            // GameStart calls from adding the same prefab again.
            for (int i = 0; i < data.carList.Count; i++)
            {
                for (int x = 0; x < powerUpManager.carList.Count; x++)
                {
                    if (powerUpManager.carList[x].id == data.carList[i] && !CheckCarUsed(powerUpManager.carList[x].carPrefab))
                    {
                        Debug.Log("New Car Added");
                        carList.Add(powerUpManager.carList[x].carPrefab);
                    }
                }
            }
        }
    }

    bool CheckCarUsed(GameObject carGo)
    {
        for(int i = 0; i < carList.Count; i++)
        {
            if(carGo == carList[i])
            {
                return true;
            }
        }

        return false;
    }

    void StartSpawner()
    {


        StartCoroutine(Spawner);

    }
    public void SpawnCar()
    {
        // A normal spawn needs the lane released, the entry trigger empty and no car speed event
        // active.
        if (isReady && carsInsideTrigger.Count == 0 && !EventManager.instance.carSpeedEventActive)
        {
            // The int overload of Random.Range excludes the top value, so any index may be picked;
            // carList must not be empty.
            GameObject go = Instantiate(carList[Random.Range(0, carList.Count)]);
            go.transform.position = GetPosition();

            // Moving the car by the trigger offset places it inside the trigger, so it counts as
            // inside until it drives out.
            go.transform.position += new Vector3(trigger.offset.x, trigger.offset.y, 0);

            VehicleScript vs = go.GetComponent<VehicleScript>();
            vs.ls = this;

            // Example: 10 becomes a value from 8 to 12, then clamped. The result stays in
            // carSpeed, so the next spawn rolls around the new value.
            carSpeed = Random.Range(carSpeed - (carSpeed / 5), carSpeed + (carSpeed / 5));

            if (carSpeed > gm.maxCarSpeed)
            {
                carSpeed = gm.maxCarSpeed;
            }
            else if (carSpeed < gm.minCarSpeed)
            {
                carSpeed = gm.minCarSpeed;
            }

            vs.speed = carSpeed;
            vs.direction = direction;

            // Listing the car here blocks further spawns until OnTriggerExit2D removes it.
            carsInsideTrigger.Add(go.GetComponent<VehicleScript>());
            vehicleList.Add(go.GetComponent<VehicleScript>());

        }
        else if (EventManager.instance.carSpeedEventActive)
        {
            if(vehicleList.Count == 0)
            {
                ForceCarSpawn();
            }
            else
            {
                GameManager.instance.lanes[Random.Range(0, GameManager.instance.lanes.Count)].ForceCarSpawn();
            }

        }
    }

    /// <summary>
    /// Same as SpawnCar but ignores the speed event flag; it still does nothing while the lane is
    /// held or its trigger is occupied.
    /// </summary>
    public void ForceCarSpawn()
    {
        if (isReady && carsInsideTrigger.Count == 0)
        {
            GameObject go = Instantiate(carList[Random.Range(0, carList.Count)]);
            go.transform.position = GetPosition();

            go.transform.position += new Vector3(trigger.offset.x, trigger.offset.y, 0);

            VehicleScript vs = go.GetComponent<VehicleScript>();
            vs.ls = this;

            carSpeed = Random.Range(carSpeed - (carSpeed / 5), carSpeed + (carSpeed / 5));

            if (carSpeed > gm.maxCarSpeed)
            {
                carSpeed = gm.maxCarSpeed;
            }
            else if (carSpeed < gm.minCarSpeed)
            {
                carSpeed = gm.minCarSpeed;
            }

            vs.speed = carSpeed;
            vs.direction = direction;

            carsInsideTrigger.Add(go.GetComponent<VehicleScript>());
            vehicleList.Add(go.GetComponent<VehicleScript>());

        }
    }
    /// <summary>
    /// Each pass spawns once, waits spawnInterval plus up to 1 s, then starts a fresh copy of
    /// itself rather than looping; Spawner holds the running copy for StopSpawning.
    /// </summary>
    IEnumerator StartSpawning()
    {
        if (isReady && carsInsideTrigger.Count == 0)
        {
            SpawnCar();


        }
        else
        {
            // Retries after 0.1 s; Invoke looks the method up by its name string, so renaming
            // SpawnCar breaks this.
            Invoke("SpawnCar", .1f);
            yield return null;

        }
        // Example: spawnInterval 3 gives the next pass after 3 to 4 seconds.
        yield return new WaitForSeconds(spawnInterval + Random.Range(0f, 1f));
        Spawner = StartSpawning();
        StartCoroutine(Spawner);
    }
    /// <summary>
    /// Finds the lane end that cars enter from, using the children of the first child: the lowest
    /// for UP, the highest for DOWN. The trigger offset is added to this later. Heights are
    /// compared with the first child's height added, as pos holds them until the end.
    /// </summary>
    Vector3 GetPosition()
    {

        Vector3 pos = transform.position + new Vector3(0, transform.GetChild(0).position.y, 0f);

        if(direction == Direction.UP)
        {
            for (int i = 0; i < transform.GetChild(0).childCount; i++)
            {
                if (transform.GetChild(0).GetChild(i).transform.position.y + transform.GetChild(0).transform.position.y < pos.y)
                    pos.y = transform.GetChild(0).GetChild(i).transform.position.y + transform.GetChild(0).transform.position.y;
            }
        }
        else
        {
            for (int i = 0; i < transform.GetChild(0).childCount; i++)
            {
                if (transform.GetChild(0).GetChild(i).transform.position.y + transform.GetChild(0).transform.position.y > pos.y)
                    pos.y = transform.GetChild(0).GetChild(i).transform.position.y + transform.GetChild(0).transform.position.y;
            }
        }


        // Taking the first child's height back out leaves the lane's own y unless a grandchild
        // lies further toward the entry, e.g. lane at 0 with grandchildren at -6 and 6: UP gives
        // -6, DOWN gives 6.
        pos += new Vector3(0, -transform.GetChild(0).position.y, 0f);

        return pos;
    }

    /// <summary>
    /// Freezes every tracked vehicle and blocks spawning; GoLane undoes both.
    /// </summary>
    public void StopLane()
    {
        isReady = false;
        for (int i = 0; i < vehicleList.Count; i++)
        {
            vehicleList[i].isMoving = false;
        }
    }
    public void GoLane()
    {
        isReady = true;
        for (int i = 0; i < vehicleList.Count; i++)
        {
            vehicleList[i].isMoving = true;
        }
    }

    /// <summary>
    /// Any vehicle leaving frees the entry and sets isReady true, reopening spawning.
    /// </summary>
    void OnTriggerExit2D(Collider2D collision)
    {

        if (collision.GetComponent<VehicleScript>())
        {
            isReady = true;
            carsInsideTrigger.Remove(collision.GetComponent<VehicleScript>());
        }


    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.CompareTag("Scoreable"))
        {
        }
    }
    public void StopSpawning()
    {
        if (Spawner != null)
        {
            StopCoroutine(Spawner);
        }
    }

    private void OnMouseDown()
    {
        Debug.Log("gm.GameRunning : " + gm.GameRunning + "!gm.IsPaused : " + !gm.IsPaused + "TutorialManager.instance.inputAllowed : " + TutorialManager.instance.inputAllowed + "doubleTap : " + doubleTap + "boostReady : " + boostReady);

        isPressed = true;

        // Taps are ignored unless the run is live, unpaused and the tutorial allows input.
        if (gm.GameRunning && !gm.IsPaused && TutorialManager.instance.inputAllowed)
        {

            // Second tap inside the window with a charged boost: the listener is cancelled so it
            // cannot stop the lane, every live vehicle is boosted, the arrows are hidden and the
            // cooldown restarts.
            if (doubleTap && boostReady)
            {
                StopCoroutine(doubletapListener);
                if (vehicleList.Count > 0)
                {
                    for (int i = 0; i < vehicleList.Count; i++)
                    {
                        if (vehicleList[i] != null)
                        {
                            TutorialManager.instance.didBoost = true;
                           vehicleList[i].DoubleTapBoost();
                        }
                    }
                }

                foreach (SpriteRenderer sr in boostArrows)
                {

                    Color tempColor = sr.color;

                    tempColor.a = 0;

                    sr.color = tempColor;
                }
                // A boost counts in run stats only when the lane holds at least two vehicles.
                if (vehicleList.Count >= 2)
                {
                    gm.currentRun.boostUsed++;
                }

                boostReady = false;
                boostCooldown = gm.boostRechargeTime;
                timeOfLastBoost = gm.timeSinceRunStart;
                doubleTap = false;

            }
            else
            {
                doubletapListener = DoubleTapListener();
                StartCoroutine(doubletapListener);

            }

                

        }


    }

    /// <summary>
    /// While this runs, doubleTap is true. If the press is still held when the window ends, the
    /// lane stops; OnMouseUp restarts it.
    /// </summary>
    IEnumerator DoubleTapListener()
    {
        doubleTap = true;
        yield return new WaitForSeconds(gm.tapDelay);
        doubleTap = false;

        if (isPressed)
        {
            StopLane();
            if (vehicleList.Count >= 2)
            {
                gm.currentRun.laneStopedWithCars++;
            }
        }

    }

    /// <summary>
    /// True only while a tap window is open.
    /// </summary>
    public bool DoubleTapped()
    {
        if (doubleTap)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Release always ends the hold and restarts the lane while the game runs.
    /// </summary>
    private void OnMouseUp()
    {
        isPressed = false;
        if (gm.GameRunning)
        {
            GoLane();
        }
    }
}
