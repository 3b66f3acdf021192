/*
 * Spawns random powerups and coins on random lanes, runs the shield and score multiplier timers,
 * and looks up powerup and car data for the rest of the game. Start subscribes to GameManager's
 * GameStart and GameEnd events. GameStart resets the timers and the spawn gate and clears any
 * leftover pickups. GameEnd stops every coroutine and destroys all PowerupScript objects. Pickups
 * call back into CarShielding, ActivateScoreMultiplier and AddCoins. The shield and multiplier
 * timers add their durations to powerupDelay, which SpawnPowerupEnum uses up before its next
 * spawn.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

public class PowerUpManager : MonoBehaviour
{
    /// <summary>
    /// Only the first Awake registers itself here; any later manager logs its name and is never
    /// assigned.
    /// </summary>
    public static PowerUpManager instance;

	[Header("Settings")]
	public	List<PowerupInfo>	allPowerups;
	[SerializeField]
	private GameObject nextZonePowerupGo;

	/// <summary>
	/// Gates both spawn loops. BlockPowerupRoutine clears it for a while, and GameStart sets it
	/// back.
	/// </summary>
	public		bool isAllowed = true;

    public List<CarInfo> carList;


    [Space(30)]
	public	bool shieldActive;
	public	bool scoreMultiplierActive;
	public	int spareTires;

	/// <summary>
	/// This is the current wait between random spawns. Start copies it into originalPowerupTime,
	/// which TimedIntervalRoutine, GameStart and GameEnd restore.
	/// </summary>
	public	float powerupIntervals;
	[SerializeField]
	private float coinSpawnInterval;

	public	GameObject powerupPrefab;

	[SerializeField]
	private	Sprite shieldSprite;
	[SerializeField]
	private Sprite scoreMultiplierSprite;

	[SerializeField]
	private Transform powerUpContainer;

	[Header("Powerups as Prefabs")]
	public GameObject shieldGo;
	public GameObject coinGo;
	public GameObject timeWarpGo;
	public GameObject scoreMultiplierGo;

	[Space(20)]
	[Header("PowerUpSettings")]
	[SerializeField]
	public float skillTimeOnRoad = 3;
	[SerializeField]
	public	float   scoreMultDuration = 10;

	[SerializeField]
	private			float	shieldDuration = 5;
	/// <summary>
	/// Runs from 1 down to 0 as the remaining fraction of the shield or multiplier time. Both
	/// timers write it, so the one that updated last sets its value.
	/// </summary>
	public			float	carAlpha;
	private			float	originalPowerupTime;
	[HideInInspector]
	public			float	shieldRemainingTime;
	[HideInInspector]
	public			float	multiplierRemainingTime;
	[HideInInspector]
	public			float	powerupDelay;

	private			GameManager gm;

	private			float	randomFloat;
	/// <summary>
	/// Kept so that a new shield or a shield-off call can stop the countdown that is running.
	/// </summary>
	private			IEnumerator shieldRoutine;
	[HideInInspector]
	public			Vector3 nextZoneVector3;

	private void Awake()
	{
		if (instance == null)
		{
			instance = this;
		}
		else
		{
			Debug.Log("Found a second powerup manager at " + gameObject.name);
		}
	}

	// Use this for initialization
	void Start ()
	{
		gm						= GameManager.instance;
		// Taken in Start, before any timed change, so the restores go back to the inspector value.
		originalPowerupTime		= powerupIntervals;
		GameManager.GameStart	+= GameStart;
		GameManager.GameEnd		+= StopSpawner;
	}

	private void OnDestroy ()
	{
		GameManager.GameStart	-= GameStart;
		GameManager.GameEnd		-= StopSpawner;
	}

	public void SyncPlayerPowerupInfo()
	{
		// The save holds each entry's level and unlock by index, as UiManager.Save stores them.
		SaveData data	= PlayerScript.instance.playerData;

		// Stops at the shorter of the two lists, so extra entries keep their inspector values.
		for (int i = 0; i < data.powerupSave.Count && i < allPowerups.Count; i++)
		{
			allPowerups[i].lvl			= data.powerupSave[i];
			allPowerups[i].available	= data.powerupBool[i];
		}
	}

	/// <summary>
	/// For example, SetPowerupInterval(2, 10) spawns every 2 seconds for 10 seconds and then
	/// restores the original interval.
	/// </summary>
	public void SetPowerupInterval(float time, float duration)
	{
		StartCoroutine(TimedIntervalRoutine( time, duration ));
	}

	private IEnumerator TimedIntervalRoutine(float time, float duration)
	{
		powerupIntervals = time;

		yield return new WaitForSeconds(duration);

		powerupIntervals = originalPowerupTime;
	}

	private void OnEnable ()
	{
		GameManager.GameEnd	+= GameEnd;
	}

	public void GameStart ()
	{
		scoreMultiplierActive	= false;
		powerupIntervals		= originalPowerupTime;
		isAllowed				= true;

		//Destroy Leftover Powerups
		if (powerUpContainer.childCount > 0)
		{
            // Destroy takes effect after the frame, so childCount and the child indices stay fixed
            // while this loop runs.
            for (int i = 0; i < powerUpContainer.childCount; i++)
            {
                Destroy(powerUpContainer.GetChild(i).gameObject);
            }
        }
    }

	private void OnDisable ()
	{
		GameManager.GameEnd	-= GameEnd;
	}

	/// <summary>
	/// StopAllCoroutines also halts the shield, multiplier, interval and block routines. The search
	/// then removes every PowerupScript in the scene, not only the children of the container.
	/// </summary>
	public void GameEnd ()
	{
		GameManager.GameStart 	-= StartSpawner;
		StopAllCoroutines();

		powerupIntervals		= originalPowerupTime;

		PowerupScript[] psArray	= FindObjectsOfType<PowerupScript>();
		foreach (var item in psArray)
		{
			Destroy(item.gameObject);
		}
	}

	public void StopSpawner ()
	{
		StopCoroutine(SpawnPowerupEnum());
	}

	/// <summary>
	/// Starts the powerup loop and the coin loop. Each one keeps itself going by starting a new
	/// copy at its end.
	/// </summary>
	public void StartSpawner ()
	{
		StopCoroutine(SpawnPowerupEnum());
		StopCoroutine(StartCoinSpawn());
		StartCoroutine(SpawnPowerupEnum());
		StartCoroutine(StartCoinSpawn());
	}

	public IEnumerator StartCoinSpawn ()
	{
		yield return new WaitForSeconds(coinSpawnInterval);

		// A missing key reads as 0, so the extra 4-second wait also happens when the key has never
		// been written.
		bool firstRun = PlayerPrefs.GetInt("BoostTut") == 0;

		if (firstRun)
		{
			yield return new WaitForSeconds(4);
		}
        if (isAllowed)
        {
			// The int overload returns 0 to 99. A level probability of 30 spawns on rolls 0 to 29,
			// which is 30% of passes.
			float rand		= Random.Range(0, 100);

			if (GetPowerupById(4).levelInfo[GetPowerupById(4).lvl].probability > rand)
			{
				int randomLaneIndex		= Random.Range(0, gm.lanes.Count);
				// Random.Range(-4, 4) on ints gives whole y values from -4 to 3. The world
				// position is set after parenting, so the x matches the lane.
				Vector2 pos				= new Vector2(gm.lanes[randomLaneIndex].transform.position.x, Random.Range(-4, 4));
				PowerupInfo coinInfo	= GetPowerupById(4);

				GameObject go		= Instantiate(coinInfo.go, gm.lanes[randomLaneIndex].transform);
				go.transform.position	= pos;
			}
			else
			{
				Debug.Log("Didnt Spawn A coin");
			}
		}

		StartCoroutine(StartCoinSpawn());
	}

	public IEnumerator SpawnPowerupEnum ()
	{

		//There is a powerupDelay to get a powerup later if you didnt pick it up.
		while (powerupDelay > 0)
		{
			// The delay is used up as it passes, so a delay of 6 ends after 6 seconds.
			powerupDelay -= Time.deltaTime;
			yield return null;
		}

		//When done where is another delay, which is the normal spawn time after a powerup spawned
		yield return new WaitForSeconds(powerupIntervals);

        if (isAllowed)
        {
            PowerupInfo randomInfo;
            int randomLaneIndex = Random.Range(0, gm.lanes.Count);
            Vector2 pos = new Vector2(gm.lanes[randomLaneIndex].transform.position.x, Random.Range(-4, 4));

            // Null when no non-coin powerup is available. Nothing spawns then, but the loop still
            // restarts.
            randomInfo = GetNonCoinPowerupInfo();
            if (randomInfo != null)
            {
                GameObject go = Instantiate(randomInfo.go, gm.lanes[randomLaneIndex].transform);
                go.transform.position = pos;
            }
        }

		StartCoroutine(SpawnPowerupEnum());
	}

	public void PresetNextSpawnLocation ()
	{
		int laneIndex		= Random.Range(0, gm.lanes.Count);
		// SpawnNextZonePowerup uses this stored point. Until this runs, nextZoneVector3 is
		// (0,0,0).
		nextZoneVector3		= new Vector3(gm.lanes[laneIndex].transform.position.x, Random.Range(-4, 4), 0);
	}

	public void SpawnNextZonePowerup ()
	{
		GameObject go		= Instantiate(nextZonePowerupGo);
		go.transform.position	= nextZoneVector3;

		// Registered with GameManager's garbage list rather than the powerup container.
		gm.garbageList.Add(go);
	}

	/// <summary>
	/// SPARETIRE, NextZone and any other type create nothing and return null, so callers must check
	/// the result.
	/// </summary>
	public PowerupScript SpawnPowerup (PowerupScript.Powerup type, Vector2 pos)
	{
		PowerupScript ps = null;
		switch (type)
		{
			case PowerupScript.Powerup.SHIELD:
                GameObject shield = Instantiate(shieldGo);
                shield.transform.position = pos;
                ps  = shield.GetComponent<PowerupScript>();
				break;
			case PowerupScript.Powerup.SPARETIRE:
				break;
			case PowerupScript.Powerup.SCOREMULTIPLIER2X:
                GameObject scoreMult = Instantiate(scoreMultiplierGo);
                scoreMult.transform.position = pos;
                ps  = scoreMult.GetComponent<PowerupScript>();
				break;
			case PowerupScript.Powerup.COIN1X:
                GameObject coin = Instantiate(coinGo);
                coin.transform.position = pos;
                ps  = coin.GetComponent<PowerupScript>();
				break;
			default:
				break;
		}

		return ps;
	}

	public PowerupInfo UseRandomPowerupInfo ()
	{
		PowerupInfo pInfo = null;

		if (allPowerups.Count > 0)
		{
			int num = 0;

			for (int i = 0; i < allPowerups.Count; i++)
			{
				if (allPowerups[i].available)
				{
					num++;
				}
			}

			// Counting first means the rejection loop can stop. With k available of n entries,
			// each draw hits with chance k/n, and the pick is even among the available ones.
			if (num > 0)
			{
				while (pInfo == null)
				{
					int randomIndex = Random.Range(0, allPowerups.Count);

					if (allPowerups[randomIndex].available)
					{
						pInfo = allPowerups[randomIndex];
					}
				}
			}
			else
			{
				return null;
			}
		}
		else
		{
			Debug.Log("Not Enough Powerups");
			return null;
		}

		return pInfo;
	}

	public PowerupInfo GetNonCoinPowerupInfo ()
	{
		PowerupInfo pInfo = null;

		if (allPowerups.Count > 0)
		{
			int num = 0;

			for (int i = 0; i < allPowerups.Count; i++)
			{
				// The coin is recognized by sharing the Title of the id 4 entry, not by its id.
				if (allPowerups[i].available && allPowerups[i].Title != GetPowerupById(4).Title)
				{
					num++;
				}
			}

			if (num > 0)
			{
				while (pInfo == null)
				{
					int randomIndex = Random.Range(0, allPowerups.Count);

					if (allPowerups[randomIndex].available && allPowerups[randomIndex].Title != GetPowerupById(4).Title)
					{
						pInfo = allPowerups[randomIndex];
					}
				}
			}
			else
			{
				return null;
			}
		}
		else
		{
			Debug.Log("Not Enough Powerups");
			return null;
		}

		return pInfo;
	}

	/// <summary>
	/// Picks a random y at the object's current x. It rejects the point if it lies closer to a
	/// vehicle's center than half that vehicle's collider height; a height of 2 rejects points
	/// within 1 unit. On false the object is not moved.
	/// </summary>
	private bool PositionPowerup (GameObject go, LaneScript ls)
	{
		Vector2 randomPos = new Vector2(
			go.transform.position.x,
			Random.Range(-4, 4)
			);

		foreach (VehicleScript vs in ls.vehicleList)
		{
			if (Vector2.Distance(randomPos, vs.transform.position) < vs.GetComponent<BoxCollider2D>().size.y / 2)
			{
				return false;
			}
		}

		go.transform.position		= randomPos;
		return true;
	}

	public void StopAllSpawning ()
	{
		StopAllCoroutines();
	}

	public void CarShielding (bool state)
	{
		shieldActive		= state;

		for (int i = 0; i < gm.lanes.Count; i++)
		{
			foreach (VehicleScript vs in gm.lanes[i].vehicleList)
			{
				// Skips entries whose vehicles are already destroyed.
				if (vs != null)
				{
					vs.ShieldState(state);
				}
			}
		}

		if (state)
		{
			// Another shield restarts the countdown in place of the running one.
			if (shieldRoutine != null)
			{
				StopCoroutine(shieldRoutine);
			}
			shieldRoutine	= ShieldCounter();
			StartCoroutine(shieldRoutine);
		}
		if (!state && shieldRoutine != null)
		{
			StopCoroutine(shieldRoutine);
		}
	}

	public IEnumerator ShieldCounter ()
	{
		// Adding to powerupDelay holds back the next random spawn for the length of the shield.
		powerupDelay	+= GetPowerupById(1).levelInfo[GetPowerupById(1).lvl].duration;

		carAlpha		= 1;
		shieldDuration		= GetPowerupById(1).levelInfo[GetPowerupById(1).lvl].duration;

		float t = 0;
		while (t < shieldDuration)
		{
			carAlpha				= (shieldDuration - t) / shieldDuration;

			// This is a fraction, not seconds. A duration of 5 at t = 2 gives 0.6.
			shieldRemainingTime	= (shieldDuration - t) / shieldDuration;
			yield return 0;
			// Time is added after the yield, so the first frame shows the full value of 1.
			t += Time.deltaTime;
		}

		carAlpha = 0;
		Debug.Log("Shield Destroyed");
		// Turning the shield off through CarShielding also clears the shield state on every
		// vehicle.
		CarShielding(false);
	}

	/// <summary>
	/// Scans the whole list, so the last entry with a matching title wins. Returns null when none
	/// match.
	/// </summary>
	public PowerupInfo GetPowerupByName (string pn)
	{
		PowerupInfo pInfo = null;

		for (int i = 0; i < allPowerups.Count; i++)
		{
			if (allPowerups[i].Title == pn)
			{
				pInfo = allPowerups[i];
			}
		}

		return pInfo;
	}

	public PowerupInfo GetPowerupById (int pn)
	{
		PowerupInfo pInfo = null;

		for (int i = 0; i < allPowerups.Count; i++)
		{
			if (allPowerups[i].id == pn)
			{
				pInfo = allPowerups[i];
			}
		}


		return pInfo;
	}

	/// <summary>
	/// Returns 0 and logs when the id is missing or its current level's duration is 0.
	/// </summary>
	public float GetDurationById (int pn)
	{
		float duration = 0;

		for (int i = 0; i < allPowerups.Count; i++)
		{
			if (allPowerups[i].id == pn)
			{
				duration = allPowerups[i].levelInfo[allPowerups[i].lvl].duration;
			}
		}

		if (duration == 0)
		{
			Debug.Log("Powerup Duration is 0");
		}

		return duration;
	}

	public void ActivateScoreMultiplier ()
	{
		StartCoroutine(ScoreMultiplierRoutine());
	}

	/// <summary>
	/// Calls are not tracked, so a second pickup runs a second routine, and whichever ends first
	/// sets scoreMultiplierActive to false.
	/// </summary>
	private IEnumerator ScoreMultiplierRoutine ()
	{
		powerupDelay					+= GetPowerupById(3).levelInfo[GetPowerupById(3).lvl].duration;

		scoreMultDuration			= GetPowerupById(3).levelInfo[GetPowerupById(3).lvl].duration;
		// Passes the duration and 2 to GameManager.ModifyScoreMultiplier.
		gm.ModifyScoreMultiplier(scoreMultDuration, 2);
		carAlpha					= 1;

		scoreMultiplierActive		= true;
		float t						= 0;
		while (t < scoreMultDuration)
		{
			carAlpha					= (scoreMultDuration - t) / scoreMultDuration;
			multiplierRemainingTime		= (scoreMultDuration - t) / scoreMultDuration;
			yield return 0;
			t += Time.deltaTime;
		}

		carAlpha					= 0;
		scoreMultiplierActive		= false;
	}

	public void AddSpareTire ()
	{
		// Sets the count to 1, so repeated pickups do not stack. RemoveSpareTire decrements with
		// no lower bound.
		spareTires		= 1;
	}

	public void RemoveSpareTire ()
	{
		spareTires --;
	}

	public void AddCoins (int amount)
	{
		// Adds to the current run only. PowerupScript adds the lifetime total separately.
		GameManager.instance.currentRun.coinsCollected	+= amount;
		UiManager.instance.UpdateAllUi();
	}

	public void BlockPowerups (float time)
	{
		StartCoroutine(BlockPowerupRoutine( time ));
	}

	public IEnumerator BlockPowerupRoutine (float time)
	{
		isAllowed	= false;
		yield return new WaitForSeconds(time);
		isAllowed	= true;
	}

    /// <summary>
    /// Returns the first matching car. When there is none, it logs an error and returns null.
    /// </summary>
    public CarInfo GetCarById(int carId)
    {
        CarInfo foundCar = null;

        for (int i = 0; i < carList.Count; i++)
        {
			if (carId == carList[i].id)
			{
				return (carList[i]);
			}
        }

        if (foundCar == null)
        {
            Debug.LogError("Requsted Car id Not found in Car list.");
        }

        return foundCar;
    }

    public void UnlockCar(int itemNumber)
    {
        // Appends without checking for duplicates and saves at once.
        PlayerScript.instance.playerData.carList.Add(itemNumber);
        PlayerScript.instance.SaveLocalGameData();
    }

    public bool CheckIfCarOwned(int carId)
    {
        SaveData data = PlayerScript.instance.playerData;

        for (int i = 0; i < data.carList.Count; i++)
        {
            if (data.carList[i] == carId)
            {
                return true;
            }
        }
        return false;
    }
}

/// <summary>
/// Serializable so that carList entries can be edited in the inspector.
/// </summary>
[System.Serializable]
public class CarInfo
{
    public int id;
    public int cost;
    public GameObject carPrefab;
}
