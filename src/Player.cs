using UnityEngine;

public class Player : MonoBehaviour
{
    public bool invincible, invisible;
    public bool canBeAttacked = true;
    // where a held item sits
    public Transform sway;
    public Item curItem;

    // called by the granny's attack
    public void RecieveHit()
    {
        // SetFall is private on FirstPersonController, so it is reached by message.
        SendMessage("SetFall");

        // The mod scene has no GranManager; in a round the hit ends it.
        GranManager gm = FindObjectOfType<GranManager>();
        if (gm != null)
        {
            gm.SendMessage("L");
        }
    }
}
