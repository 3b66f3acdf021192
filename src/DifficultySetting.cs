using UnityEngine;

/// <summary>
/// Serializable so Unity shows and saves each difficulty step inline in the Inspector of whatever
/// holds it.
/// </summary>
[System.Serializable]
public class DifficultySetting
{
    // Define the thresholds for game scores and the presets to be used at these scores
    public float scoreThreshold; // Score at which to switch to this difficulty
    /// <summary>
    /// Either threshold can trigger the switch.
    /// </summary>
    public int carThreshold; // Number of cars passed at which to switch difficulty

    public GameObject presetContainer; // Container that holds this difficulty's presets and spawning parameters
}
