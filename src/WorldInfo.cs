using System.Collections.Generic;
using UnityEngine;
/// <summary>
/// Serializable so a list of worlds can be edited in the Inspector; each entry pairs a name with
/// its lane backgrounds.
/// </summary>
[System.Serializable]
public class WorldInfo {

    //The world name that will be displayable in the world menu
    public string worldName;
    //The list of objects that make up the backgroud of each lane
    public List<GameObject> worldObjects;
}
