/*
 * Drives one shop entry, set in the Inspector to a powerup, a car or an in-app purchase item, with
 * its id in itemNumber. On enable it reads that entry's state from PowerUpManager and chooses
 * which buttons, descriptions and texts show; Start then fills the level meter. The public methods
 * check PlayerScript's currency, deduct the price, change the entry's state, log an analytics
 * event and save. Powerup changes save through UiManager and end with a full UI refresh, while a
 * car purchase saves through PlayerScript.
 */
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;

public class ShopItemScript : MonoBehaviour {
    [SerializeField] ItemType type;
    enum ItemType { Powerup, IAP, Car };
    [SerializeField] int itemNumber;
    [SerializeField] Button buyBtn;
    [SerializeField] Button unlockBtn;
    [SerializeField] GameObject meterGo;
    [SerializeField] GameObject ownedDesc;
    [SerializeField] GameObject unlockableDesc;
    [SerializeField] Text bonusScoreText;
    PowerUpManager pm;
    UiManager um;
    PowerupUILevelMeter meterScript;


    /// <summary>
    /// Unity runs OnEnable before Start, so the fields are already filled here; Start only adds
    /// meter blocks, one for an unlocked powerup plus one per level, e.g. unlocked at lvl 2 gives 3
    /// blocks.
    /// </summary>
    private void Start() {
        pm = PowerUpManager.instance;
        um = UiManager.instance;
        // IAP entries skip the meter lookup, so meterGo can stay empty for them.
        if (type != ItemType.IAP) {
            meterScript = meterGo.GetComponent<PowerupUILevelMeter>();
        }

        if (type == ItemType.Powerup) {
            PowerupInfo pmInfo = pm.GetPowerupById(itemNumber);
            if (pmInfo.available) {
                meterScript.ActivateBlock();
            }
            for (int i = 0; i < pmInfo.lvl; i++) {
                meterScript.ActivateBlock();
            }
        }
    }

    private void OnEnable() {
        pm = PowerUpManager.instance;
        um = UiManager.instance;

        if (type != ItemType.IAP) {
            meterScript = meterGo.GetComponent<PowerupUILevelMeter>();
        }
        // A powerup shows either an Unlock button priced at initialCost or, once available, a Buy
        // button priced at levelInfo[lvl].nextLevelCost, the cost of the next level.
        if (type == ItemType.Powerup) {
            PowerupInfo pmInfo = pm.GetPowerupById(itemNumber);
            if (pmInfo.available) {
                unlockBtn.gameObject.SetActive(false);
                buyBtn.gameObject.SetActive(true);
                buyBtn.GetComponentInChildren<Text>().text = pmInfo.levelInfo[pmInfo.lvl].nextLevelCost.ToString();
                ownedDesc.SetActive(true);
                unlockableDesc.SetActive(false);
            } else {
                unlockBtn.transform.GetChild(0).GetComponent<Text>().text = pmInfo.initialCost.ToString();
                unlockBtn.gameObject.SetActive(true);
                buyBtn.gameObject.SetActive(false);
                ownedDesc.SetActive(false);
                unlockableDesc.SetActive(true);

            }
        } else if (type == ItemType.Car) {
            // The bonus text is the prefab's VehicleScript value minus 100, e.g. a value of 120
            // shows "Score +20"; the price written next is replaced below when the car is owned or
            // rank-locked.
            CarInfo carInfo = pm.GetCarById(itemNumber);
            float scoreBonus = carInfo.carPrefab.GetComponent<VehicleScript>().value;
            bonusScoreText.text = "Score +" + (scoreBonus - 100).ToString();
            buyBtn.GetComponentInChildren<Text>().text = carInfo.cost.ToString();
            // Owned cars get a disabled button reading Owned and the meter's owned display.
            if (pm.CheckIfCarOwned(itemNumber)) {
                buyBtn.interactable = false;
                meterGo.GetComponent<PowerupUILevelMeter>().ActivateOwned();
                buyBtn.GetComponentInChildren<Text>().text = "Owned";
                buyBtn.interactable = false;
            } else {
                // Unowned cars 1, 4 and 6 show their rank text on a disabled button; other ids
                // keep the price and leave the button state as it was.
                switch (itemNumber) {
                    case 1:
                        buyBtn.GetComponentInChildren<Text>().text = "Unlocked at rank 2";
                        buyBtn.interactable = false;
                        break;
                    case 4:
                        buyBtn.GetComponentInChildren<Text>().text = "Unlocked at rank 11";
                        buyBtn.interactable = false;
                        break;
                    case 6:
                        buyBtn.GetComponentInChildren<Text>().text = "Unlocked at rank 6";
                        buyBtn.interactable = false;
                        break;
                    default:
                        //Cars Available to buy
                        break;
                }
            }
        }



    }

    public void SetPrice() { }


    /// <summary>
    /// Unlocking charges initialCost once, marks the powerup available and swaps the Unlock button
    /// for a Buy button priced at level 0's cost. pm is fetched again when still null; um is not.
    /// </summary>
    public void UnlockPowerup() {
        if (pm == null) {
            pm = PowerUpManager.instance;
        }
        PowerupInfo pmInfo = pm.GetPowerupById(itemNumber);
        // With too little currency nothing changes except the UI refresh at the end.
        if (PlayerScript.instance.playerData.currency >= pmInfo.initialCost) {
            AnalyticsManager.LogEventString("Item_Unlocked", "Item_Name", pmInfo.Title);
            pmInfo.available = true;
            PlayerScript.instance.playerData.currency -= pmInfo.initialCost;
            ownedDesc.SetActive(true);
            unlockableDesc.SetActive(false);

            // Without a meter object the buttons and price text stay as they were, though the
            // unlock is still charged and saved.
            if (meterGo) {
                PowerupUILevelMeter script = meterGo.transform.GetComponent<PowerupUILevelMeter>();
                script.ActivateBlock();
                unlockBtn.gameObject.SetActive(false);
                buyBtn.gameObject.SetActive(true);
                buyBtn.GetComponentInChildren<Text>().text = pmInfo.levelInfo[0].nextLevelCost.ToString();
            }
            um.Save();
        }
        // Runs whether or not the unlock went through.
        um.UpdateAllUi();
    }

    /// <summary>
    /// An upgrade costs levelInfo[lvl].nextLevelCost, read before lvl rises, and stops at level 5.
    /// E.g. at lvl 2 the player pays levelInfo[2]'s cost, lvl becomes 3, and the price shown
    /// becomes levelInfo[3]'s.
    /// </summary>
    public void BuyPowerupUpgrade() {
        if (pm == null) {
            pm = PowerUpManager.instance;
        }
        PowerupInfo pmInfo = pm.GetPowerupById(itemNumber);

        // The cost is read before the level check, so levelInfo needs an entry for the current lvl
        // even at the cap.
        if (PlayerScript.instance.playerData.currency >= pmInfo.levelInfo[pmInfo.lvl].nextLevelCost && pmInfo.lvl < 5) {
            AnalyticsManager.LogEventInt("item_bought", pmInfo.Title, pmInfo.lvl + 1);
            Debug.Log("Bought Powerup");
            PlayerScript.instance.playerData.currency -= pmInfo.levelInfo[pmInfo.lvl].nextLevelCost;
            pmInfo.lvl++;
            //UPGRADE UI LEVEL METER
            if (meterGo) {
                PowerupUILevelMeter script = meterGo.GetComponent<PowerupUILevelMeter>();
                // The new price goes to the meter component's own buyBtn, not this entry's buyBtn
                // field.
                script.buyBtn.GetComponentInChildren<Text>().text = pmInfo.levelInfo[pmInfo.lvl].nextLevelCost.ToString();
                meterGo.transform.GetComponentInChildren<PowerupUILevelMeter>().ActivateBlock();
            }

            um.Save();
        }
        else if (PlayerScript.instance.playerData.currency >= pmInfo.levelInfo[pmInfo.lvl].nextLevelCost && pmInfo.lvl <= 5) {
            um.Save();
        }
        else {
            Debug.Log("No Moneys");
        }
        um.UpdateAllUi();
    }

    /// <summary>
    /// Needs enough currency and an id not yet owned; the id is added to playerData.carList and
    /// saved through PlayerScript. pm must already be set by OnEnable, and no UI refresh follows.
    /// </summary>
    public void BuyCar() {
        CarInfo carInfo = pm.GetCarById(itemNumber);
        if (PlayerScript.instance.playerData.currency >= carInfo.cost && !pm.CheckIfCarOwned(itemNumber)) {
            AnalyticsManager.LogEventString("Car_Unlocked", "Car Name", carInfo.carPrefab.GetComponent<VehicleScript>().name);
            PlayerScript.instance.playerData.currency -= carInfo.cost;
            PlayerScript.instance.playerData.carList.Add(itemNumber);
            buyBtn.interactable = false;
            PlayerScript.instance.SaveLocalGameData();
            meterGo.GetComponent<PowerupUILevelMeter>().ActivateOwned();
        }
    }
}
