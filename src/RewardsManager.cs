/*
 * Holds the inspector-configured reward tiers for the scene behind a single shared instance.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class RewardsManager : MonoBehaviour
{
    public enum RewardType
    {
        None,
        Coin,
        Car
        
    }
   public Sprite coinSprite;

    /// <summary>
    /// startingAmount and targetAmount are plain inspector values and are not read anywhere here.
    /// </summary>
    [Serializable]
    public class RewardTier
    {
        public int startingAmount;
        public int targetAmount;
        public RewardInfo rewardInfo;
  
    }
    [Serializable]
    public class RewardInfo
    {
        public Sprite displaySprite;
        public RewardType type;
        public int amount;
    }

    public static RewardsManager instance;
    public List<RewardTier> rewardList;

    private void Awake()
    {
        if (instance == null)
        {
            instance = this;
        }
        else
        {
            // Only this duplicate component is removed, and the first instance stays registered.
            Destroy(this);
        }
    }

    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
