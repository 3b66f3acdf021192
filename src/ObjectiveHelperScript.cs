/*
 * Destroys the whole GameObject this component is attached to.
 */
using UnityEngine;

public class ObjectiveHelperScript : MonoBehaviour
{
    public void DestorySelf()
    {
        Destroy(gameObject);
    }

}
