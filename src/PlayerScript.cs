using UnityEngine;

/// <summary>
/// Owns the player's save: loads it with Easy Save at launch or makes a new profile, writes it back,
/// and reports scores and achievements to the play platform.
/// </summary>
public class PlayerScript : MonoBehaviour
{
    public static PlayerScript instance;
    private const string SaveFile = "playerData.es2";

    public SaveData playerData;

    private void Awake()
    {
        if (instance == null)
        {
            instance = this;
        }
        else
        {
            Debug.Log("Found another PlayerScript on : " + gameObject.name);
            Destroy(this);
            return;
        }

        if (ES2.Exists(SaveFile))
        {
            playerData = ES2.Load<SaveData>(SaveFile);
        }
        else
        {
            CreateNewProfile();
        }
    }

    private void Start()
    {
        // Puts back the powerup unlocks and levels that UiManager.Save stored.
        PowerUpManager.instance.SyncPlayerPowerupInfo();
    }

    public void CreateNewProfile()
    {
        playerData = new SaveData();
        SaveLocalGameData();
    }

    public void SaveLocalGameData()
    {
        ES2.Save(playerData, SaveFile);
    }

    /// <summary>
    /// Hands the local save to the play platform's saved games.
    /// </summary>
    public void SaveToCloud()
    {
        SavedGames.Commit(SaveFile, ES2.LoadRaw(SaveFile));
    }

    public void AddCoins(int amount)
    {
        playerData.currency += amount;
        SaveLocalGameData();
        UiManager.instance.UpdateAllUi();
    }

    public void RemoveAds()
    {
        playerData.removeAds = true;
        SaveLocalGameData();
        AdmobService.instance.DestroyBanner();
    }

    public static void AddScoreToLeaderboard(string leaderboardId, long score)
    {
        Social.ReportScore(score, leaderboardId, success => Debug.Log("Score reported : " + success));
    }

    public static void UnlockAchievement(string achievementId)
    {
        Social.ReportProgress(achievementId, 100.0, success => Debug.Log("Achievement reported : " + success));
    }
}
