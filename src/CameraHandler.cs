/*
 * Each frame, in the editor too, sizes the main orthographic camera so that targetWidth pixels
 * span the screen width.
 */
using UnityEngine;

//keeps aspect ratio through all devices 
[ExecuteInEditMode]
public class CameraHandler : MonoBehaviour {
    public int targetWidth = 640;
    public float pixelsToUnits = 100;
    void Start () {

    }

    void Update () {
        // E.g. 640 on a 1080x1920 screen gives 640/1080*1920 ≈ 1138.
        int height = Mathf.RoundToInt ((float) targetWidth / Screen.width * Screen.height);
        // Half the visible height in units: 1138/100/2 = 5.69.
        Camera.main.orthographicSize = ((height / pixelsToUnits) / 2);
    }
}
