using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class PowerupUILevelMeter : MonoBehaviour
{
    //blocks to instantiate for how many levels the power up has
    public List<GameObject> blockGos;
    //button to buy the power up upon the player already unlocking it
    public GameObject buyBtn;
    //button to unlock, requires a medal with enough attempts upon purchase
    public GameObject unlockBtn;
    //counter to bring it all to fruition :)
    private int counter = 0;

    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
    }

    //activates "blocks on the level meter"
    public void ActivateBlock()
    {
        // Each child of this transform is one block, and the block's first child is its lit fill.
        // If that fill is already active, nothing happens and counter stays put.
        if (counter < blockGos.Count && !transform.GetChild(counter).GetChild(0).gameObject.activeInHierarchy)
        {
            Debug.Log("Block Activated");
            transform.GetChild(counter).GetChild(0).gameObject.SetActive(true);
            counter++;
            return;
        }
    }

    /// <summary>
    /// Lights the first block for an owned powerup and advances counter, so later ActivateBlock
    /// calls start from the next block.
    /// </summary>
    public void ActivateOwned()
    {
        if (!transform.GetChild(0).GetChild(0).gameObject.activeInHierarchy)
        {
            transform.GetChild(0).GetChild(0).gameObject.SetActive(true);
            counter++;
            return;
        }
    }
}
