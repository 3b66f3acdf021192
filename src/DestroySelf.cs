using UnityEngine;

//destroys itself after time in seconds

public class DestroySelf : MonoBehaviour {

    void Start () {

    }

    void Update () {

    }

    public void DestroyNoDelay () {
        Destroy (gameObject);
    }

    public void DestroySelfDelay (float delay) {
        // Removes the whole GameObject after delay seconds, not just this component.
        Destroy (gameObject, delay);
    }
}
