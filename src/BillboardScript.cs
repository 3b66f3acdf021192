/*
 * Drives a billboard Animator: once more than two seconds of level time pass since the last
 * change, sets "num" to a random value from 0 to 3.
 */
using UnityEngine;

public class BillboardScript : MonoBehaviour {
    private float lastTime;
    private int animNum;

    private Animator anim;
    void Start () {
        anim = GetComponent<Animator> ();
    }

    void Update () {
        if (Time.timeSinceLevelLoad > lastTime + 2) {
            lastTime = Time.timeSinceLevelLoad;
            anim.SetInteger ("num", Random.Range (0, 4));
        }
    }
}
