using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Picks random game events and times the speed events, which end on their own.
/// </summary>
public class EventManager : MonoBehaviour {

    public static EventManager instance;
    public enum EventType { SpawnCars, SpawnDrones, IncreaseCarSpeed, SetDroneSpeed, DisableBoostForTime, SetPowerupRate }//types of events that can happen in the game

    [System.Serializable]
    public class GameEvent {
        public EventType type;
        public float amount;
        public float duration;
        public float chanceReduction = 100;
    }
    public float eventChance; //this is how likely it is an event to go off
    public float eventValue; //how long the player has been playing
    public float TotalChance;
    public List<GameEvent> eventList;
    public float eventModifier = 1;

    [SerializeField] private Animator eventAnim; //animator component holds event flash when countdown reaches 0
    [SerializeField] private AudioClip alarmSound;
    private AudioSource aud;
    private IEnumerator carSpeedRoutine, droneSpeedRoutine;

    [HideInInspector] public bool droneSpeedEventActive;
    [HideInInspector] public bool carSpeedEventActive;

    private void Awake () {
        if (instance == null) {
            instance = this;
        } else {
            // Removes only the duplicate component, not its GameObject.
            Destroy (this);
        }
    }

    private void Start () {
        // Static events, left in OnDestroy; every game start clears event state.
        GameManager.GameStart += ResetEventManager;
        GameManager.GameEnd += GameEnd;
    }

    private void OnDestroy () {
        GameManager.GameStart -= ResetEventManager;
        GameManager.GameEnd -= GameEnd;
    }

    public GameEvent GetRandEvent () {
        if (eventList.Count > 0) {
            int rand = Random.Range (0, eventList.Count);
            return eventList [rand];
        }
        Debug.Log ("No Events in Game Event List");
        // Callers must handle null when the list is empty.
        return null;
    }
    public void ActivateEventAlarm () {
        // eventAnim must be assigned, or this call throws.
        eventAnim.SetTrigger ("Trigger");
    }

    #region Event Calls
    //to change car speed; a new event replaces the running one's timer
    public void ToggleCarSpeedEvent (bool state = false, float time = 0) {
        if (state) {
            carSpeedEventActive = state;
            if (carSpeedRoutine != null) {
                StopCoroutine (carSpeedRoutine);
            }
            carSpeedRoutine = CarSpeedRepeater (time);
            StartCoroutine (carSpeedRoutine);
        } else {
            carSpeedEventActive = state;
        }
    }

    IEnumerator CarSpeedRepeater (float time) {
        yield return new WaitForSeconds (time);
        ToggleCarSpeedEvent (false, 0);
    }
    //to change drone speed; a new event replaces the running one's timer
    public void ToggleDroneSpeedEvent (bool state = false, float time = 0) {
        if (state) {
            droneSpeedEventActive = state;
            if (droneSpeedRoutine != null) {
                StopCoroutine (droneSpeedRoutine);
            }
            droneSpeedRoutine = DroneSpeedRepeater (time);
            StartCoroutine (droneSpeedRoutine);
        } else {
            droneSpeedEventActive = state;
        }
    }

    IEnumerator DroneSpeedRepeater (float time) {
        yield return new WaitForSeconds (time);
        ToggleDroneSpeedEvent (false, 0);
    }
    #endregion

    #region Event Reactions (EDITS)
    public void ResetEventManager () { //resets event state for a new game
        // PowerUpManager.instance must exist before GameStart fires.
        PowerUpManager.instance.isAllowed = true;
        eventChance = 0;
        droneSpeedEventActive = false;
        carSpeedEventActive = false;
    }

    public void GameEnd () {

    }

    #endregion
    #region Sound
    public void PlayAlarmSound () {
        if (alarmSound) {
            // Each alarm gets its own temporary source, so overlapping alarms play independently.
            GameObject go = new GameObject ();
            AudioSource source = go.AddComponent<AudioSource> ();
            source.clip = alarmSound;
            source.Play ();
            Destroy (go, source.clip.length);
        }
    }
    #endregion
}
