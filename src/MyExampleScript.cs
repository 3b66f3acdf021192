/*
 * Exposes an int array and a string as serialized fields with default values.
 */
using UnityEngine;
using UnityEngine.UI;

public class MyExampleScript : MonoBehaviour {
    public int[] intArray = { 1, 2, 3, 4, 5 };

    public string myString = "myString";
}
