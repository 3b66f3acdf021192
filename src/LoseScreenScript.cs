/*
 * Fills in the lose screen each time it is enabled: it scales the run's score by the player's
 * score multiplier, records a new high score, starts counters for score and coins, runs
 * achievement and objective checks, and saves. It relies on the TutorialManager, PlayerScript,
 * GameManager, UiManager and AdmobService singletons already existing, and it shows the banner on
 * enable and hides it on disable.
 */
using UnityEngine;
using UnityEngine.UI;

public class LoseScreenScript : MonoBehaviour
{
    public static LoseScreenScript instance;
    [SerializeField] public GameObject continiueBtn;
    [SerializeField] GameObject doubleCoinsBtn;
    [SerializeField] Text playerScore;
    [SerializeField] Text bestScore;
    [SerializeField] Text coinAmount;
    [SerializeField] Text rewardProgression;
    [SerializeField] Image rewardSprite;
    [SerializeField] Text rewardAmountText;
    [SerializeField] Slider rewardSlider;

    [SerializeField] Button retryBtn;
    [SerializeField] Button exitBtn;
    [SerializeField] public GameObject tutOverlay;
    [SerializeField] public GameObject doubleCoinsBtnGo;
    [SerializeField] Text tipObj;
    [SerializeField] string[] tips;
    TutorialManager tm;
    PlayerScript ps;
    GameManager gm;
    private void Awake()
    {
        if (instance == null)
        {
            instance = this;
        }
        else
        {
            Debug.Log("Found another LoseScript at " + gameObject.name);
            // Only this duplicate component is removed, not its GameObject.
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

    private void OnDisable()
    {
        AdmobService.instance.HideBanner();
        // gm is cached in OnEnable, so this assumes the screen was enabled before it is disabled.
        gm.FinishAnimations();
    }
    private void OnEnable()
    {
        TutorialManager.instance.PreShopTutorial();
        AdmobService.instance.ShowBanner();
        tm = TutorialManager.instance;
        ps = PlayerScript.instance;
        gm = GameManager.instance;
        ShowRandomTip();
        if (TutorialManager.instance.isInTutorial)
        {
            retryBtn.interactable = false;
            exitBtn.interactable = false;
            TutorialManager.instance.DisableButtonList();
        }
        else
        {
            retryBtn.interactable = true;
            exitBtn.interactable = true;
            TutorialManager.instance.EnableButtonList();
        }
        tutOverlay.SetActive(false);
        PlayerPrefs.SetInt("Tutorial", 1);
        UiManager ui = UiManager.instance;
        // The multiplier is applied here, so the stored run score and high score use the scaled
        // value: a score of 120 with multiplier 2 becomes 240.
        gm.score = gm.score * ps.playerData.scoreMultiplier;
        gm.currentRun.score = gm.score;
        // The check uses >=, so tying the high score also posts it to the leaderboard.
        if (gm.score >= PlayerScript.instance.playerData.highScore)
        {
            PlayerScript.instance.playerData.highScore = gm.score;
            PlayerScript.AddScoreToLeaderboard("LEADERBOARD_ID_PLACEHOLDER", (long)gm.score);

        }
        // A zero coin multiplier is replaced by 1 and kept in player data, so 15 collected coins
        // display as 15 rather than 0.
        ps.playerData.coinMultiplier = ps.playerData.coinMultiplier == 0f ? 1f : ps.playerData.coinMultiplier;

        ui.RunningNumbers(0f, gm.currentRun.score, playerScore);
        ui.RunningNumbers(0f, gm.currentRun.coinsCollected * ps.playerData.coinMultiplier, coinAmount);
        bestScore.text = PlayerScript.instance.playerData.highScore.ToString();
        gm.CheckAchievements();
        if (!gm.rankedUp)
        {
            // Objectives are checked only when this run did not already rank up.
            gm.CheckObjectives();
        }
        // Saving comes last so the new high score and multiplier are persisted.
        ps.SaveLocalGameData();
    }


    void ShowRandomTip()
    {
        if (tipObj && tips.Length > 0)
            tipObj.text = tips[Random.Range(0, tips.Length)];
    }
}
