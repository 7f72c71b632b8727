/*
 * Spawns one of four furniture prefabs at a fixed position chosen by number, and calls
 * Ads.InterstitialGame on a repeating timer.
 */
using UnityEngine;

public class FurnitureSpawner : MonoBehaviour
{
    public GameObject cabinet, door, lamp, couch;
    // Start is called before the first frame update
    void Start()
    {
        // First call after 1 second, then every 120 seconds; the string must match the method name
        // Ads_.
        InvokeRepeating("Ads_", 1, 120);
    }
    void Ads_ ()
    {
        Ads.InterstitialGame();
    }

    public void Spawn(int i)
    {
        // Any value outside 1 to 4 spawns nothing, and all four prefabs land at the same point
        // (-7, 2, 14).
        switch (i)
        {
            default:
                break;
            case 1:
                Instantiate(cabinet).transform.position = new Vector3(-7f, 2, 14);
                break;
            case 2:
                Instantiate(couch).transform.position = new Vector3(-7, 2, 14);
                break;
            case 3:
                Instantiate(door).transform.position = new Vector3(-7, 2, 14);
                break;
            case 4:
                Instantiate(lamp).transform.position = new Vector3(-7, 2, 14);
                break;
        }
    }
}
