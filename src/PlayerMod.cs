using UnityEngine;

public class PlayerMod : MonoBehaviour
{
    // the item just spawned
    public Transform curItem;
    // the placement guide
    public GameObject line;

    public void TurnOnLine()
    {
        line.SetActive(true);
    }
}
