using System.Collections.Generic;
using UnityEngine;

public class RankScript : MonoBehaviour
{
    
    public static RankScript instance;
    [SerializeField] public List<Rank> ranks;

    /// <summary>
    /// The first instance becomes the static one. A duplicate removes only this component, not its
    /// GameObject.
    /// </summary>
    private void Awake()
    {
        if (instance == null)
        {
            instance = this;
        }
        else
        {
            Debug.Log("There was another RankScriptInstance Deleting this one on : " + gameObject.name);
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
}
