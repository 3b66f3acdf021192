/*
 * Shows a chain of one-time tutorial hints, each guarded by a PlayerPrefs flag that its routine
 * sets to 1 as soon as it starts, so a hint appears at most once until ResetTutorials clears the
 * flags. A typical hint coroutine waits for a game condition, shows the overlay sprite and its
 * hint object, and calls SlowGame to slow and then freeze time. It may place the highlight over a
 * target, then waits for a click or a player action, sets timeScale back to 1 and hides
 * everything. The lane hint chains into the boost hint, which chains into the drone pointer hint,
 * and the pre-shop hint chains into the shop hint. Other hints start from outside through the
 * public methods on the static instance, and every entry method except LaneTutorial refuses to
 * start while isInTutorial is set.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class TutorialManager : MonoBehaviour
{
    /// <summary>
    /// Set by the first Awake; a later copy removes only its own component, not its GameObject.
    /// </summary>
    public static TutorialManager instance;
    /// <summary>
    /// Only ever set to true by this class, in SlowGameRoutine.
    /// </summary>
    public bool inputAllowed;
    [SerializeField] private SpriteRenderer overlaySprite;
    [SerializeField] private GameObject highlightOverlay;
    /// <summary>
    /// Buttons made non-interactable from PreShopTutorial until the shop hint ends.
    /// </summary>
    [SerializeField] private List<Button> disableButtonList = new List<Button>();

    [Space(20)][Header("Tutoria Settings")][SerializeField] private GameObject laneTut;
    [SerializeField] private GameObject boostTut, dronePointerTut, droneTut, eventTut, CarReachTopTut, collectCoinsTut, nextZoneTut, preShopTut, preShopTutOverlay, preShopTarget, shopTutOverlay, shopTut, shopTarget;
    /// <summary>
    /// Handle to the running SlowGameRoutine, kept so a new SlowGame call can stop the previous
    /// one.
    /// </summary>
    IEnumerator slowTimeRoutine;
    bool hasClicked;
    /// <summary>
    /// didBoost is set from outside and both gates and ends the boost hint; isInTutorial blocks the
    /// guarded entry methods from starting a second hint.
    /// </summary>
    [HideInInspector] public bool didBoost, isInTutorial;

    void Awake()
    {
        if (instance == null)
        {
            instance = this;
        }
        else
        {
            Debug.Log("2 Instances of Tutorial Manager Exists Deleting the one on :" + gameObject.name);
            Destroy(this);
        }
    }

    /// <summary>
    /// Sets the scale at once rather than waiting a frame, so the slowdown starts in the same frame
    /// as the hint.
    /// </summary>
    public void SlowGame()
    {
        Time.timeScale = 0.05f;
        if (slowTimeRoutine != null) { StopCoroutine(slowTimeRoutine); }
        slowTimeRoutine = SlowGameRoutine();
        StartCoroutine(slowTimeRoutine);
    }

    IEnumerator SlowGameRoutine()
    {
        hasClicked = false;
        Time.timeScale = 0.05f;

        inputAllowed = true;

        // Time.deltaTime is scaled here, so at 60 fps each step adds about 0.0167 × 0.05 ≈ 0.00083
        // and the loop lasts about 120 frames, roughly 2 real seconds of slow motion. A click
        // stops the yielding, and the loop then finishes within that frame.
        for (var t = 0f; t < 0.1f; t += Time.deltaTime)
        {
            if (Input.GetMouseButtonDown(0))
            {
                hasClicked = true;
            }

            if (!hasClicked)
                yield return null;
        }

        // From here the game is frozen until a tutorial routine sets timeScale back to 1; this
        // coroutine ending does not restore it. A hint already dismissed in this frame has set it
        // back to 1, and then it stays.
        if (Time.timeScale != 1)
            Time.timeScale = 0;

        // Only holds the coroutine open until a click. Nothing after it restores time.
        yield return new WaitUntil(() => Input.GetMouseButtonDown(0) || hasClicked);
    }

    void ToggleOverlay()
    {
        overlaySprite.enabled = !overlaySprite.enabled;
    }

    /// <summary>
    /// Sets both the renderer and its GameObject, unlike the no-argument overload, which only flips
    /// the renderer.
    /// </summary>
    void ToggleOverlay(bool state)
    {
        overlaySprite.enabled = state;
        overlaySprite.gameObject.SetActive(state);
    }

    void TutorialGoState(bool state)
    {
        overlaySprite.gameObject.SetActive(state);
    }

    /// <summary>
    /// Arguments arrive as Vector2, so any z a caller passes is dropped and both the position and
    /// the scale get z = 0.
    /// </summary>
    public void HighLight(Vector2 pos, Vector2 size)
    {
        highlightOverlay.transform.position = pos;
        highlightOverlay.transform.localScale = size;
    }

    void HighLightState(bool state)
    {
        highlightOverlay.SetActive(state);
    }

    public void LaneTutorial()
    {
        // Unlike the other entry methods, this one does not check isInTutorial.
        if (PlayerPrefs.GetInt("LaneTut") == 0)
        {
            StartCoroutine(LaneTutorialRoutine());
        }
    }

    IEnumerator LaneTutorialRoutine()
    {
        isInTutorial = true;
        Debug.Log("Lane Tutorial Started");
        PlayerPrefs.SetInt("LaneTut", 1);

        var car = FindObjectOfType<VehicleScript>();

        // Waits until the car has climbed above y = -3 before showing the hint.
        yield return new WaitUntil(() => car.transform.position.y > -3);
        ToggleOverlay(true);
        laneTut.SetActive(true);
        SlowGame();

        HighLightState(true);
        HighLight(car.transform.position + new Vector3(0, 0.5f, 0), new Vector3(0.5f, 0.5f, 1));
        // Rotating by 90 degrees turns the highlight sideways over the car.
        highlightOverlay.transform.localEulerAngles = new Vector3(0, 0, 90);

        yield return new WaitUntil(() => Input.GetMouseButtonDown(0));

        ToggleOverlay(false);
        HighLightState(false);

        laneTut.SetActive(false);
        Time.timeScale = 1;

        // isInTutorial is cleared only after this, and BoostTutorial runs next and needs it false,
        // so the boost hint cannot start until the car passes y = 0.
        yield return new WaitUntil(() => car.transform.position.y > 0);

        isInTutorial = false;

        BoostTutorial();
    }

    void BoostTutorial()
    {
        // A player who has already boosted skips this hint, and its flag stays 0.
        if (PlayerPrefs.GetInt("BoostTut") == 0 && !isInTutorial && !didBoost)
        {
            StartCoroutine(BoostTutorialRoutine());
        }
    }

    IEnumerator BoostTutorialRoutine()
    {
        isInTutorial = true;

        Debug.Log("Boost Tutorial Started");
        PlayerPrefs.SetInt("BoostTut", 1);

        var target = FindObjectOfType<VehicleScript>().ls;

        yield return new WaitUntil(() => target.transform.position.y > -1);
        ToggleOverlay(true);
        boostTut.SetActive(true);
        SlowGame();

        HighLightState(true);
        highlightOverlay.transform.localEulerAngles = new Vector3(0, 0, 0);
        // A tall, thin strip (0.5 × 5) placed over the vehicle's ls object.
        HighLight(target.transform.position, new Vector3(0.5f, 5, 1f));

        // Ends on the player's boost, not on a click.
        yield return new WaitUntil(() => didBoost);
        Time.timeScale = 1;
        ToggleOverlay(false);
        HighLightState(false);
        boostTut.SetActive(false);

        isInTutorial = false;

        // Polled every frame, so the drone pointer hint waits until at least one ObstacleScript
        // exists.
        yield return new WaitUntil(() => CheckForDrones()); 

        DronePointerTutorial();
    }

    bool CheckForDrones()
    {
        var droneFound = false;
        // FindObjectsOfType returns only live objects, so the result is true exactly when the list
        // is non-empty.
        foreach (ObstacleScript obstacle in FindObjectsOfType<ObstacleScript>())
        {
            if (obstacle != null)
            {
                droneFound = true;
            }
        }
        return droneFound;
    }

    void DronePointerTutorial()
    {
        if (PlayerPrefs.GetInt("DronePointerTut") == 0 && !isInTutorial)
        {
            StartCoroutine(DronePointerTutorialRoutine());
        }
    }

    IEnumerator DronePointerTutorialRoutine()
    {
        isInTutorial = true;

        Debug.Log("DronePointer Tutorial Started");
        PlayerPrefs.SetInt("DronePointerTut", 1);

        // Scaled time, so this wait is stretched if the game is still slowed or frozen.
        yield return new WaitForSeconds(0.5f);

        var target = FindObjectOfType<ObstacleScript>().pointer;

        ToggleOverlay(true);
        dronePointerTut.SetActive(true);
        SlowGame();
        // This hint shows the overlay and text but no highlight.
        HighLightState(false);

        yield return new WaitUntil(() => Input.GetMouseButtonDown(0));

        Time.timeScale = 1;

        ToggleOverlay(false);
        HighLightState(false);

        dronePointerTut.SetActive(false);

        isInTutorial = false;
    }

    public void DroneTutorial()
    {
        if (PlayerPrefs.GetInt("DroneTut") == 0 && !isInTutorial)
        {
            StartCoroutine(DroneTutorialRoutine());
        }
    }

    /// <summary>
    /// The flag is set before the 0.5 s wait, but isInTutorial is set only after it, so another
    /// guarded hint can still start during that gap.
    /// </summary>
    IEnumerator DroneTutorialRoutine()
    {
        Debug.Log("Drone Tutorial Started");
        PlayerPrefs.SetInt("DroneTut", 1);

        yield return new WaitForSeconds(0.5f);

        isInTutorial = true;
        // Uses whichever ObstacleScript FindObjectOfType returns first. The highlight is placed on
        // that drone.
        var target = FindObjectOfType<ObstacleScript>().gameObject;
        var ObsScript = target.GetComponent<ObstacleScript>();

        //await until the pointer gets destroyed
        while (ObsScript.pointerInstance)
            yield return null;
        // Short pause after the pointer is gone, then a small 0.25 square highlight over the
        // drone.
        yield return new WaitForSeconds(.2f);
        Debug.LogWarning("Drone Tutorial Shows !");

        ToggleOverlay(true);
        droneTut.SetActive(true);
        SlowGame();

        HighLightState(true);
        highlightOverlay.transform.localEulerAngles = new Vector3(0, 0, 0);
        HighLight(target.transform.position, new Vector3(0.25f, 0.25f, 1));

        yield return new WaitUntil(() => Input.GetMouseButtonDown(0));

        Time.timeScale = 1;

        ToggleOverlay(false);
        HighLightState(false);

        droneTut.SetActive(false);

        isInTutorial = false;
    }

    public void EventTutorial()
    {
        if (PlayerPrefs.GetInt("EventTut") == 0 && !isInTutorial)
        {
            StartCoroutine(EventTutorialRoutine());
        }
    }

    IEnumerator EventTutorialRoutine()
    {
        isInTutorial = true;

        Debug.Log("Event Tutorial Started");
        PlayerPrefs.SetInt("EventTut", 1);

        yield return new WaitForSeconds(0.1f);

        ToggleOverlay(true);
        eventTut.SetActive(true);
        SlowGame();

        highlightOverlay.transform.localEulerAngles = new Vector3(0, 0, 0);
        HighLightState(true);
        // A fixed world spot at (0, 1.5), not tied to any object.
        HighLight(new Vector3(0, 1.5f, 0), new Vector3(1, 1, 1));

        yield return new WaitUntil(() => Input.GetMouseButtonDown(0));

        Time.timeScale = 1;
        ToggleOverlay(false);
        HighLightState(false);

        eventTut.SetActive(false);

        isInTutorial = false;
    }

    public void NextZoneTutorial(GameObject go)
    {
        Debug.Log("NextZone Tutorial Called");
        if (PlayerPrefs.GetInt("NextZoneTut") == 0 && !isInTutorial)
        {
            StartCoroutine(NextZoneTutorialRoutine(go));
        }
    }

    IEnumerator NextZoneTutorialRoutine(GameObject go)
    {
        isInTutorial = true;

        Debug.Log("NextZone Tutorial Started");
        PlayerPrefs.SetInt("NextZoneTut", 1);

        yield return new WaitForSeconds(0.1f);

        ToggleOverlay(true);
        nextZoneTut.SetActive(true);
        SlowGame();

        HighLightState(false);

        // go is optional. Unity's bool conversion is false for both null and destroyed objects,
        // and in that case the hint shows without a highlight.
        if (go)
        {
            HighLightState(true);
            HighLight(go.transform.position, new Vector3(0.30f, 1, 1));
        }

        yield return new WaitUntil(() => Input.GetMouseButtonDown(0));

        Time.timeScale = 1;
        ToggleOverlay(false);
        HighLightState(false);

        nextZoneTut.SetActive(false);

        isInTutorial = false;
    }

    public void PreShopTutorial()
    {
        // Runs before the check, so the buttons are disabled on every call. In this class,
        // EnableButtonList is called only at the end of ShopTutorialRoutine.
        DisableButtonList();
        
        Debug.Log("PreShop Tutorial Called");

        // Starts only when the player can afford power-up 1 (currency at least its initialCost)
        // and does not yet have it.
        if (PlayerPrefs.GetInt("PreShopTut") == 0 && !isInTutorial && PlayerScript.instance.playerData.currency >= PowerUpManager.instance.GetPowerupById(1).initialCost && !PowerUpManager.instance.GetPowerupById(1).available)
        {
            StartCoroutine(PreShopTutorialRoutine());
        }
    }

    /// <summary>
    /// This hint does not call SlowGame. It stays up until GameManager reports the shop as open.
    /// </summary>
    IEnumerator PreShopTutorialRoutine()
    {
        isInTutorial = true;

        Debug.Log("PreShop Tutorial Started");
        PlayerPrefs.SetInt("PreShopTut", 1);

        preShopTut.SetActive(true);
        preShopTutOverlay.SetActive(true);

        yield return new WaitUntil(() => GameManager.instance.shopIsOpen);

        preShopTut.SetActive(false);
        preShopTutOverlay.SetActive(false);

        Time.timeScale = 1;

        isInTutorial = false;

        // isInTutorial must be false before this call, or ShopTutorial would refuse to start.
        ShopTutorial();
    }

    public void ShopTutorial()
    {
        Debug.Log("Shop Tutorial Called");
        // Repeats the affordability test and also requires the pre-shop flag, so the shop hint
        // only follows the pre-shop one.
        if (PlayerPrefs.GetInt("ShopTut") == 0 && !isInTutorial && PlayerPrefs.GetInt("PreShopTut") == 1 && PlayerScript.instance.playerData.currency >= PowerUpManager.instance.GetPowerupById(1).initialCost && !PowerUpManager.instance.GetPowerupById(1).available)
        {
            StartCoroutine(ShopTutorialRoutine());
        }
    }

    IEnumerator ShopTutorialRoutine()
    {
        isInTutorial = true;

        Debug.Log("Shop Tutorial Started");
        PlayerPrefs.SetInt("ShopTut", 1);

        shopTutOverlay.SetActive(true);
        shopTut.SetActive(true);

        // Moves the overlay onto the shop target's world position.
        shopTutOverlay.transform.position = shopTarget.transform.position;

        // Ends only once power-up 1 becomes available, which is the purchase this sequence leads
        // to.
        yield return new WaitUntil(() => PowerUpManager.instance.GetPowerupById(1).available);

        shopTutOverlay.SetActive(false);

        Time.timeScale = 1;

        shopTut.SetActive(false);

        isInTutorial = false;
        EnableButtonList();
        // Marks the last hint of the chain.
        AnalyticsManager.LogEventString("Tutorial Finished", null, null);
    }

    /// <summary>
    /// Clears all eight flags so every hint can play again. isInTutorial, didBoost and the current
    /// timeScale are left as they are.
    /// </summary>
    public void ResetTutorials()
    {
        PlayerPrefs.SetInt("LaneTut", 0);
        PlayerPrefs.SetInt("BoostTut", 0);
        PlayerPrefs.SetInt("DronePointerTut", 0);
        PlayerPrefs.SetInt("DroneTut", 0);
        PlayerPrefs.SetInt("EventTut", 0);
        PlayerPrefs.SetInt("NextZoneTut", 0);
        PlayerPrefs.SetInt("PreShopTut", 0);
        PlayerPrefs.SetInt("ShopTut", 0);
    }

    public void DisableButtonList()
    {
        foreach (Button b in disableButtonList)
        {
            b.interactable = false;
        }
    }

    public void EnableButtonList()
    {
        foreach (Button b in disableButtonList)
        {
            b.interactable = true;
        }
    }

    public void TurnOffAllTutorialGo()
    {
    }

}
