using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Lives on the Canvas. Shows one screen at a time, keeps the coin text in step with the save and
/// stores the powerup levels after shop changes.
/// </summary>
public class UiManager : MonoBehaviour
{
    // Screen indices for OpenUi; Game is the run screen, RunReport the lose screen.
    public enum UIState
    {
        Menu,
        Shop,
        Options,
        Store,
        Game,
        RunReport,
        Pause
    }

    public static UiManager instance;
    public UIState currentUI;
    public Animator rewardAnim;

    [SerializeField] private List<GameObject> screens;
    [SerializeField] private Text coinsText;
    [SerializeField] private float runningNumbersTime = 1;

    private void Awake()
    {
        if (instance == null)
        {
            instance = this;
        }
        else
        {
            Debug.Log("Found another UiManager on : " + gameObject.name);
            Destroy(this);
        }
    }

    public void OpenUi(int ui)
    {
        currentUI = (UIState)ui;
        GameManager.instance.shopIsOpen = currentUI == UIState.Shop;

        for (int i = 0; i < screens.Count; i++)
        {
            screens[i].SetActive(i == ui);
        }

        UpdateAllUi();
    }

    public void UpdateAllUi()
    {
        coinsText.text = PlayerScript.instance.playerData.currency.ToString();
    }

    public void RunningNumbers(float from, float to, Text text)
    {
        StartCoroutine(RunningNumbersRoutine(from, to, text));
    }

    // Counts on real time, so the numbers run even while play is frozen.
    private IEnumerator RunningNumbersRoutine(float from, float to, Text text)
    {
        for (float t = 0; t < runningNumbersTime; t += Time.unscaledDeltaTime)
        {
            text.text = Mathf.Lerp(from, to, t / runningNumbersTime).ToString("F0");
            yield return null;
        }

        text.text = to.ToString("F0");
    }

    public void DebugMsg(string msg)
    {
        Debug.Log(msg);
    }

    /// <summary>
    /// Stores each powerup's level and unlock in the save, then writes it.
    /// </summary>
    public void Save()
    {
        SaveData data = PlayerScript.instance.playerData;
        data.powerupSave = new List<int>();
        data.powerupBool = new List<bool>();

        foreach (PowerupInfo info in PowerUpManager.instance.allPowerups)
        {
            data.powerupSave.Add(info.lvl);
            data.powerupBool.Add(info.available);
        }

        PlayerScript.instance.SaveLocalGameData();
    }
}
