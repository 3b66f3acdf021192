/*
 * Describes one objective and checks it against the current run in GameManager and the saved
 * totals in PlayerScript.playerData. IsAchieved completes an objective once through Complete,
 * which sends the description to GameManager. After that, alreadyDone latches the result to true.
 * The cumulative types zero their saved counter once done, and every check saves the game data.
 * NullifyValue zeroes the same saved counters on demand.
 */
using UnityEngine;

[System.Serializable]
public class Goal
{
   /// <summary>
   /// Types ending in InRun read only currentRun. PassCarsTotal, SurviveTotalEvents and
   /// CollectPowerupsTotal add the run count to the saved total, while CollectTotalCoins reads only
   /// the saved total.
   /// </summary>
   public enum ObjectiveType
   {
      ReachScore,
      ReachZone,
      CollectTotalCoins,
      CollectCoinsInRun,
      SurviveTotalEvents,
      SurviveEventsInRun,
      PassCarsInRun,
      PassCarsTotal,
      CollectPowerupsTotal,
      CollectPowerupsInRun,
      CollectScoreInZone,
      ReachZoneWithoutBoosting,
      CompleteZoneWithoutBoosting,

   }
   
   /// <summary>
   /// A count or score threshold. For ReachZone and ReachZoneWithoutBoosting it is a 1-based zone
   /// number, compared against currentDifficulty + 1.
   /// </summary>
   public int target;
   /// <summary>
   /// A 1-based zone, used only by CollectScoreInZone and CompleteZoneWithoutBoosting. It matches
   /// when currentDifficulty equals zone - 1.
   /// </summary>
   public int zone;
   /// <summary>
   /// Once true, IsAchieved returns true without reading any progress again.
   /// </summary>
   public bool alreadyDone;
   
   public ObjectiveType type;

   
   public int objectiveId;

   public int forceShowComplete;
   
   public Goal (ObjectiveType _type)
   {
      type = _type;
   }
   
   
   
   
   /// <summary>
   /// This has side effects on every call: it may call Complete, it may zero a saved counter, and
   /// it always saves local data. Calling it twice is therefore not free.
   /// </summary>
   public bool IsAchieved()
   {
      bool obtained = false;
      switch (type)
      {
         case ObjectiveType.ReachScore:
            Debug.Log("Checkin Score  : "+GameManager.instance.score + " and the target is : " + target);
            // For example, with score 1200 and target 1000, the goal completes the first time.
            // Every later check returns true through alreadyDone.
            if (GameManager.instance.score >= target && !alreadyDone )
            {
               Complete();
               obtained = true;
            }
            else if (alreadyDone)
            {
               obtained = true;
            }

            break;
         case ObjectiveType.ReachZone:
            // For example, with target 3 the check passes once currentDifficulty reaches 2.
            if (GameManager.instance.currentDifficulty >= target - 1 && !alreadyDone)
            {
               Complete();
               obtained = true;
            }
            else if (alreadyDone)
            {
               obtained = true;
            }
            break;
         case ObjectiveType.CollectTotalCoins:
            if (PlayerScript.instance.playerData.totalCoinsCollected >= target && !alreadyDone)
            {
               Complete();
               Debug.Log("Player Data Coins Collected : "+PlayerScript.instance.playerData.totalCoinsCollected +" And Current run Coins : "+GameManager.instance.currentRun.coinsCollected);

               obtained = true;
               // The saved coin total is cleared on completion. Because the alreadyDone branch
               // clears it again on each check, the total stays at zero from then on.
               PlayerScript.instance.playerData.totalCoinsCollected = 0;
            }else if (alreadyDone)
            {
               obtained = true;
               PlayerScript.instance.playerData.totalCoinsCollected = 0;
            }
            break;
         case ObjectiveType.CollectCoinsInRun:
            if (GameManager.instance.currentRun.coinsCollected >= target && !alreadyDone)
            {
               obtained = true;
               Complete();
            }else if (alreadyDone)
            {
               obtained = true;
            }
            break;
         case ObjectiveType.SurviveTotalEvents:
            // The saved total has not absorbed this run yet, so the two are added. For example,
            // saved 3 plus 2 this run meets a target of 5.
            if ((PlayerScript.instance.playerData.survivedTotalEvents + GameManager.instance.currentRun.triggeredEvents >= target || PlayerScript.instance.playerData.survivedTotalEvents >= target) && !alreadyDone)
            {
               obtained = true;
               Complete();
               PlayerScript.instance.playerData.survivedTotalEvents = 0;
            }
            else if (alreadyDone)
            {
               obtained = true;
               PlayerScript.instance.playerData.survivedTotalEvents = 0;
            }

            break;
         case ObjectiveType.SurviveEventsInRun:
            if (GameManager.instance.currentRun.triggeredEvents >= target && !alreadyDone)
            {
               obtained = true;
               Complete();
            }else if (alreadyDone)
            {
               obtained = true;
            }
            break;
         case ObjectiveType.PassCarsInRun:
            if (GameManager.instance.currentRun.totalCarsThisRun >= target && !alreadyDone)
            {
               obtained = true;
               Complete();
            }else if (alreadyDone)
            {
               obtained = true;
            }
            break;
         case ObjectiveType.PassCarsTotal:
            // The same sum rule applies here: the saved car total plus this run's cars.
            if ((PlayerScript.instance.playerData.totalCars + GameManager.instance.currentRun.totalCarsThisRun >= target  || PlayerScript.instance.playerData.totalCars >= target) && !alreadyDone)
            {
               obtained = true;
               Complete();
               PlayerScript.instance.playerData.totalCars = 0;    
            }
            else if (alreadyDone)
            {
               obtained = true;
               PlayerScript.instance.playerData.totalCars = 0;
            }
            break;
         case ObjectiveType.CollectPowerupsTotal:
            // The same sum rule applies here: saved power-ups plus this run's power-ups.
            if ((PlayerScript.instance.playerData.powerupsCollected + GameManager.instance.currentRun.collectedPowerups >= target || PlayerScript.instance.playerData.powerupsCollected >= target) && !alreadyDone)
            {
               obtained = true;
               Complete();
               PlayerScript.instance.playerData.powerupsCollected = 0;   
            }
            else if (alreadyDone)
            {
               obtained = true;
               PlayerScript.instance.playerData.powerupsCollected = 0;
            }

            break;
         case ObjectiveType.CollectPowerupsInRun:
            if (GameManager.instance.currentRun.collectedPowerups >= target && !alreadyDone)
            {
               obtained = true;
               Complete();
            }else if (alreadyDone)
            {
               obtained = true;
            }
            break;
         case ObjectiveType.CollectScoreInZone:
            // The zone must match exactly at check time. For example, zone 2 needs
            // currentDifficulty 1, so a run that has already moved on to difficulty 2 fails this
            // check.
            if (GameManager.instance.currentRun.collectedInZone >= target && GameManager.instance.currentDifficulty==zone - 1 && !alreadyDone)
            {
               obtained = true;
               Complete();
            }else if (alreadyDone)
            {
               obtained = true;
            }
            break;
      
         case ObjectiveType.ReachZoneWithoutBoosting:
            
            // Needs currentDifficulty of at least target - 1, e.g. 2 for zone 3, and no boost
            // anywhere in this run.
            if ( !GameManager.instance.currentRun.didBoost && GameManager.instance.currentDifficulty >= target - 1&& !alreadyDone)
            {
               obtained = true;
               Complete();
            }else if (alreadyDone)
            {
               obtained = true;
            }
            break;  
         case ObjectiveType.CompleteZoneWithoutBoosting:
            // There is no threshold: the goal passes whenever the run is in the zone at check time
            // and has not boosted there.
            if (GameManager.instance.currentDifficulty == zone - 1 && !alreadyDone && !GameManager.instance.currentRun.didBoostInZone)
            {
               obtained = true;
               Complete();
            }else if (alreadyDone)
            {
               obtained = true;
            }

            break;  
        
        
         // Any unlisted type stays false.
         default:
            break;
      }

      // The save runs even when nothing was achieved, so counters zeroed above are persisted.
      PlayerScript.instance.SaveLocalGameData();
      return obtained;
   }


   /// <summary>
   /// GameManager receives the description before alreadyDone is set.
   /// </summary>
   public void Complete()
   {
      GameManager.instance.ObjectiveComplete(GetDescription());
      alreadyDone = true;
      forceShowComplete = 0;
   }
   
   /// <summary>
   /// Returns display text for the objective, using singular wording when target is 1 for the coin,
   /// danger and power-up types. An unmatched type returns null.
   /// </summary>
   public string GetDescription()
   {
      {
         string text = null;
         
         switch (type)
         {
            case ObjectiveType.ReachScore:
               text = "Reach " + target + " Total Score";
               break;
            case ObjectiveType.ReachZone:
               text = "Reach  Zone " + target;
               break;
            case ObjectiveType.CollectTotalCoins:
               text = "Collect " + target + " Coins";
               if (target == 1)
               {
                  text = "Collect " + target + " Coin";
               } 
               break;
            case ObjectiveType.CollectCoinsInRun:
               text = "Collect " + target + " Coins in a Single Run";
               if (target == 1)
               {
                  text = "Collect " + target + " Coin in a Single Run";
               } 
               break;
            case ObjectiveType.SurviveTotalEvents:
               text = "Survive " + target + " Dangers";
               if (target == 1)
               {
                  text = "Survive " + target + " Danger";
               } 

               break;
            case ObjectiveType.SurviveEventsInRun:
               text = "Survive " + target + " Dangers in a Single Run";
               if (target == 1)
               {
                  text = "Survive " + target + " Danger in a Single Run";
               } 
               break;
            case ObjectiveType.PassCarsInRun:
               text = "Get " + target + " Vehicles to Escape in a Single Run";
               break;
            case ObjectiveType.PassCarsTotal:
               text = "Get " + target + " Vehicles to Escape";
               break;
            case ObjectiveType.CollectPowerupsTotal:
               text = "Collect " + target + " Power-Ups";
               if (target == 1)
               {
                  text = "Collect " + target + " Power-Up";
               } 
               break;
            case ObjectiveType.CollectPowerupsInRun:
               text = "Collect " + target + " Power-Ups in a Single Run";
               if (target == 1)
               {
                  text = "Collect " + target + " Power-Up in a Single Run";
               } 
               break;
            case ObjectiveType.CollectScoreInZone:
               text = "Earn " + target + " Score in zone " + zone;
               break;
            case ObjectiveType.ReachZoneWithoutBoosting:
               text = "Reach Zone " + target + " Without boosting";
               break;  
            case ObjectiveType.CompleteZoneWithoutBoosting:
               text = "Don’t Boost in Zone " + zone;
               break;
         default:
            break;
         }

         return text;
      }
   }


   /// <summary>
   /// Zeroes the saved counter for the four cumulative types: CollectTotalCoins,
   /// SurviveTotalEvents, PassCarsTotal and CollectPowerupsTotal. Every other type leaves the data
   /// unchanged, and the game data is saved in all cases.
   /// </summary>
   public void NullifyValue()
   {
      SaveData save = PlayerScript.instance.playerData;
      switch (type)
      {
         case ObjectiveType.ReachScore:
            break;
         case ObjectiveType.ReachZone:
            break;
         case ObjectiveType.CollectTotalCoins:
            save.totalCoinsCollected = 0;
            break;
         case ObjectiveType.CollectCoinsInRun:
            break;
         case ObjectiveType.SurviveTotalEvents:
            save.survivedTotalEvents = 0;

            break;
         case ObjectiveType.SurviveEventsInRun:
            break;
         case ObjectiveType.PassCarsInRun:
            break;
         case ObjectiveType.PassCarsTotal:
            save.totalCars = 0;
            break;
         case ObjectiveType.CollectPowerupsTotal:
            save.powerupsCollected = 0;

            break;
         case ObjectiveType.CollectPowerupsInRun:
            break;
         case ObjectiveType.CollectScoreInZone:
            break;
         case ObjectiveType.ReachZoneWithoutBoosting:
            break;  
         case ObjectiveType.CompleteZoneWithoutBoosting:

            break;  
        
        
         default:
            break;
      }    
         
      PlayerScript.instance.SaveLocalGameData();
   }
}
