using UnityEngine;

public class ObstacleClearArea : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    /// <summary>
    /// Anything tagged Scoreable that reaches this area is removed.
    /// </summary>
    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.CompareTag("Scoreable"))
        {
            Destroy(collision.gameObject);
        }
    }
}
