/*
 * Keeps drones spawning at random spawners while a game runs. GameManager's GameStart event starts
 * a coroutine that spawns one scoreable, waits a random time between GameManager's min and max
 * spawn times, then starts itself again; the GameEnd event stops every coroutine and with it the
 * chain.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;

public class SpawnManager : MonoBehaviour {
    public static SpawnManager instance;
    public List<Spawner> spawnerList;
    [HideInInspector] public float modifiedSpeed;
    private GameManager gm;
    private EventManager em;
    private void Awake() {
        // A second SpawnManager only logs; it stays alive and instance keeps pointing at the first
        // one.
        if (instance == null) {
            instance = this;
        } else {
            Debug.Log("Found another SpawnManager On : " + gameObject.name);
        }
    }
    void Start() {
        em = EventManager.instance;
        gm = GameManager.instance;
    }

    //Start Spawning Drone;
    public void GameStart() {
        StartCoroutine(SpawnObstacle());
    }

    public IEnumerator SpawnObstacle() {
        // PlayerPrefs.GetInt returns 0 for a missing key, so while LaneTut is 0 or unset each pass
        // waits 6 seconds instead of spawning.
        var firstRun = PlayerPrefs.GetInt("LaneTut") == 0;
        if (!firstRun) {
            // During the drone speed event the spawn uses modifiedSpeed instead of the default.
            if (em.droneSpeedEventActive) {
                spawnerList[Random.Range(0, spawnerList.Count)].SpawnScoreable(modifiedSpeed);
            } else {
                spawnerList[Random.Range(0, spawnerList.Count)].SpawnScoreable();
            }
        } else {
            yield return new WaitForSeconds(6);
        }
        //Set a reoccuring spawn func. After interval.
        yield return new WaitForSeconds(Random.Range(gm.minSpawnTime, gm.maxSpawnTime));
        StartCoroutine(SpawnObstacle());
    }

    public void GameEnd() {
        StopAllCoroutines();
    }

    public void SpawnDrone() {
        spawnerList[Random.Range(0, spawnerList.Count)].SpawnScoreable();
    }
    public void SpawnDrone(float speed) {
        spawnerList[Random.Range(0, spawnerList.Count)].SpawnScoreable(speed);
    }


    private void OnEnable() {
        GameManager.GameStart += GameStart;
        GameManager.GameEnd += GameEnd;
    }
    private void OnDisable() {
        GameManager.GameStart -= GameStart;
        GameManager.GameEnd -= GameEnd;
    }
}
