using UnityEngine;

public class destroyMe : MonoBehaviour {

    private float timer;
    public float deathtimer = 10;
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		// Uses scaled time, so the countdown halts while Time.timeScale is 0.
		timer += Time.deltaTime;

        if (timer >= deathtimer)
        {
            Destroy(gameObject);
        }
	}
}
