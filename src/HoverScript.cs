using UnityEngine;

/// <summary>
/// Only records the starting scale; nothing reads it in this class yet.
/// </summary>
public class HoverScript : MonoBehaviour
{
    Vector3 startingSize;
    int step = 0;
    // Start is called before the first frame update
    void Start()
    {
        // Captures the scale set in the scene before the first frame runs.
        startingSize = transform.localScale;
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
