/*
 * Creates random obstacle prefabs, registers them in gm.scoreables, and mirrors them when the
 * spawner sits left of x = 0. Two spawners point at each other through otherSpawner. Each one's
 * last spawn point steers the other away from the same height. Random speeds fall within 20% of
 * gm.currentSpeed and are clamped to the obstacle speed limits. Nothing spawns while gm.debug is
 * set.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class Spawner : MonoBehaviour
{
	public GameObject[] scoreables;
	[SerializeField]
	private Spawner otherSpawner;

	[SerializeField]
	private List<GameObject> spawnPoints;

	private GameManager gm;

	private GameObject lastSpawned;

	private void Start ()
	{
		gm = GameManager.instance;
	}

	private void Update ()
	{

	}

	public void SpawnScoreable ()
	{

        if (!gm.debug)
        {
            GameObject go               = Instantiate(scoreables[Random.Range(0, scoreables.Length)]);
            go.transform.position       = GetRandomSpawnPoint();

            ObstacleScript script       = go.GetComponent<ObstacleScript>();

            // With currentSpeed 10 the range is 8 to 12, then clamped to minObsSpeed and
            // maxObsSpeed.
            script.speed                = Random.Range(gm.currentSpeed - (gm.currentSpeed / 5), gm.currentSpeed + (gm.currentSpeed / 5));

            if (script.speed > gm.maxObsSpeed)
            {
                script.speed            = gm.maxObsSpeed;
            }
            else if (script.speed < gm.minObsSpeed)
            {
                script.speed            = gm.minObsSpeed;
            }

            gm.scoreables.Add(go);


            if (transform.position.x < 0)
            {
                // Negating the x scale mirrors obstacles that come from the left side.
                go.transform.localScale = new Vector3(-go.transform.localScale.x, go.transform.localScale.y, go.transform.localScale.z);
            }
        }
	}

    /// <summary>
    /// Uses the given speed as is, with no clamping.
    /// </summary>
    public void SpawnScoreable (float speed)
    {

        if (!gm.debug)
        {
            GameObject go           = Instantiate(scoreables[Random.Range(0, scoreables.Length)]);
            go.transform.position   = GetRandomSpawnPoint();

            ObstacleScript script   = go.GetComponent<ObstacleScript>();

            script.speed            = speed;
            gm.scoreables.Add(go);


            if (transform.position.x < 0)
            {
                go.transform.localScale = new Vector3(
                    -go.transform.localScale.x,
                    go.transform.localScale.y,
                    go.transform.localScale.z);
            }
        }
    }

	/// <summary>
	/// Records the chosen point in lastSpawned, which the other spawner reads. With no points it
	/// logs and returns (0,0,0).
	/// </summary>
	private Vector3 GetRandomSpawnPoint ()
	{
		Vector3 vector = Vector3.zero;

		if (spawnPoints.Count < 1)
		{
			Debug.LogError("GetRandomSpawnPoint Has 0 Points");
		}
		else
		{
			int randomInt = Random.Range(0, spawnPoints.Count);

			if (otherSpawner.lastSpawned)
			{
				// Rerolls until the point differs from this spawner's last one and from the other
				// spawner's last height, as long as such a point exists; else the first draw stays.
				bool anyFree = spawnPoints.Any(p => p != lastSpawned && p.transform.position.y != otherSpawner.lastSpawned.transform.position.y);
				while (anyFree && (lastSpawned == spawnPoints[randomInt] || otherSpawner.lastSpawned.transform.position.y == spawnPoints[randomInt].transform.position.y))
				{
					randomInt = Random.Range(0, spawnPoints.Count);

				}
			}

			lastSpawned = spawnPoints[randomInt];
			vector = spawnPoints[randomInt].transform.position;
		}

		return vector;
	}

	/// <summary>
	/// Places the obstacle with GetRandPos instead of the spawn points, so lastSpawned is not
	/// updated. Returns null in debug mode.
	/// </summary>
	public ObstacleScript SpawnScoreableReturn ()
	{
		ObstacleScript spawnedScript	= null;

		if (!gm.debug)
		{
			GameObject go			= Instantiate(scoreables[Random.Range(0, scoreables.Length)]);
			go.transform.position	= GetRandPos();

			spawnedScript			= go.GetComponent<ObstacleScript>();

			spawnedScript.speed	= Random.Range(
				gm.currentSpeed - (gm.currentSpeed / 5),
					gm.currentSpeed + (gm.currentSpeed / 5)
				);

			if (spawnedScript.speed > gm.maxObsSpeed)
			{
				spawnedScript.speed = gm.maxObsSpeed;
			}
			else if (spawnedScript.speed < gm.minObsSpeed)
			{
				spawnedScript.speed = gm.minObsSpeed;
			}

			gm.scoreables.Add(go);

			if (transform.position.x < 0)
			{
				go.transform.localScale = new Vector3(-go.transform.localScale.x, go.transform.localScale.y, go.transform.localScale.z);
			}
		}

		return spawnedScript;
	}


	/// <summary>
	/// Returns a random point in the rectangle set by the first two children, which must both
	/// exist.
	/// </summary>
	public Vector2 GetRandPos ()
	{
		Transform tr					= transform.GetChild(0).transform;
		Transform tr2					= transform.GetChild(1).transform;
		Vector3 pos					= new Vector2(
			Random.Range(tr.position.x, tr2.position.x),
			Random.Range(tr.position.y, tr2.position.y)
			);

		return pos;
	}
}
