/*
 * A rank holds a list of goals plus the reward settings granted for that rank. CheckObjectives
 * evaluates every goal without stopping early, so each goal gets its chance to complete and save.
 */
using System.Collections.Generic;
using UnityEngine;


[System.Serializable]
public class Rank
{
    public enum RewardType
    {
        None,
        Coins,
        CoinMultiplier,
        ScoreMultiplier,
        UnlockCar
    }
    
    
    [SerializeField] public List<Goal> goals;
    public RewardType rewardType;
    public float amount;
    public int itemNum; //will define which car will be given as an award, if the rewardtype == car
    public string rewardText;
    public Sprite rewardSprite;

    public bool CheckObjectives()
    {
        bool finished = true;
        foreach (var goal in goals)
        {
            if (!goal.IsAchieved())
            {
                finished = false;
            }


            // This calls IsAchieved a second time, which repeats the save and the counter resets.
            // A goal that completed in the first call now reports true here.
            Debug.Log("Objective : " + goal.GetDescription() + " is " + goal.IsAchieved());
        }


        return finished;
    }

    public void LevelUp()
    {
        if (CheckObjectives())
        {
        }
    }
}
