using System.Collections.Generic;
using UnityEngine;

public class ModMenu : MonoBehaviour
{
    // the enemy grannies of the mod scene
    public List<GameObject> grannys = new List<GameObject>();

    // Update is called once per frame
    void Update()
    {
        // A destroyed granny equals null and leaves the list; an ally whose enemy died goes idle.
        grannys.RemoveAll(g => g == null);
    }
}
