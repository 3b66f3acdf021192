using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Serializable so Unity stores and edits it inline wherever a component holds one.
/// </summary>
[System.Serializable]
public class PowerupInfo
{

	public string Title;
    public int id;
    //locale object for instantiating/ destroying
    public GameObject go;
    //sprite for UI power icons
    public Sprite UiSprite;
    //description for power
    public string description;
    //how much will powerup cost when the player can purchase it with coins
    public int initialCost;
    //flag for when the powerup is live
    public bool available;
    //lvl 0 is equal to the player not having the power up at all
    public int lvl;
    //each level of powerup has a duration(for timed ones), probability of spawning, and cost to upgrade from level x to level x +1
    public List<PowerupLevel> levelInfo;
}

/// <summary>
/// Each level holds its own cost, duration and spawn chance, so levels can be tuned independently.
/// </summary>
[System.Serializable]
public class PowerupLevel
{
    //cost of the "next" level. This level will have the cost of the previous value for "lvl"
    public int nextLevelCost;
    //how long in sec does the power up last
    public float duration;
    //how likely it is that the powerup spawns from 0 - 1 (0% to 100%)
    public float probability;
}
