using System.Collections.Generic;

/// <summary>
/// The player's save. ES2UserType_SaveData writes and reads these fields in its own order; a new
/// profile starts at rank 1 (ranks are 1-based) with both multipliers at 1.
/// </summary>
[System.Serializable]
public class SaveData
{
    public int rank = 1;
    public bool objective1;
    public bool objective2;
    public bool objective3;
    public float coinMultiplier = 1;
    public float scoreMultiplier = 1;
    public float highScore;
    public int currency;
    public int totalCoinsCollected;
    public int totalCars;
    public int survivedTotalEvents;
    public int powerupsCollected;
    public int maxZoneReached;
    // Level and unlock of each entry of PowerUpManager.allPowerups, by index; UiManager.Save fills them.
    public List<int> powerupSave = new List<int>();
    public List<bool> powerupBool = new List<bool>();
    public List<int> carList = new List<int>();
    public int unlockedCars;
    public bool removeAds;
}
