/*
 * Holds the counters for one run. GameManager.currentRun gets coins and powerup counts from the
 * pickup code.
 */
using UnityEngine;

[System.Serializable]
public class RunReport {

	public int totalCarsThisRun;
	public int coinsCollected;
	public float score;
    public int collectedPowerups;

	public int boostUsed;
	public int laneStopedWithCars;
	public int triggeredEvents;

	public float collectedInZone;

	public bool didBoost;
	public bool didBoostInZone;

	public RunReport()
	{

	}	
}
