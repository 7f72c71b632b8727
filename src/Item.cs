/*
 * Lets a world object be picked up into the player's sway transform and dropped again with
 * physics. Setup removes the Rigidbody, parents and places the object from its ChildSway values,
 * and registers it as p.curItem. The two DropReset overloads unparent it, restore the scale saved
 * in Start, add a Rigidbody and push it along its own down axis. Name checks switch off the
 * collider of the Melon and the door planks while held and turn it on again on drop. The
 * AudioSource plays on the first Floor contact after each pickup.
 */
using UnityEngine;

[RequireComponent(typeof(AudioSource))]
public class Item : MonoBehaviour
{
    public Vector3 ChildSwayVector;
    Vector3 defaultScale;
    public Quaternion ChildSwayRot;
    public Vector3 ChildSwayScale = Vector3.one;

    Player p;
    AudioSource aud;
    bool canPlay = true;

    void Start()
    {
        defaultScale = transform.localScale;
        p = FindObjectOfType<Player>();
        aud = GetComponent<AudioSource>();
    }

    public void Setup()
    {
        if (p == null)
            p = FindObjectOfType<Player>();

        Destroy(GetComponent<Rigidbody>());

        transform.SetParent(p.sway);

        transform.localPosition = ChildSwayVector;
        transform.localRotation = ChildSwayRot;
        // Replaces the line above: the quaternion's raw x, y and z components are used as Euler
        // angles in degrees.
        transform.localRotation = Quaternion.Euler(ChildSwayRot.x, ChildSwayRot.y, ChildSwayRot.z);
        // Vector3.one counts as no override, so the held item keeps its current scale.
        if(ChildSwayScale != Vector3.one)
        transform.localScale = ChildSwayScale;
        p.curItem = this;
        canPlay = true;
        DoItemChecks();
    }

    void DoItemChecks ()
    {
        if(name == "Melon")
        {
            GetComponent<CapsuleCollider>().enabled = false;
            return;
        }
        BoxCollider b1 = GetComponent<BoxCollider>();
        // Stays on unless the name is one of the three door planks; a collider already disabled
        // stays disabled.
        b1.enabled = b1.enabled && name != "doorPlank" && name != "doorPlank1" && name != "doorPlank2";
    }

    public void DropReset()
    {
        transform.SetParent(null);

        transform.localScale = defaultScale;
        if(gameObject.GetComponent<Rigidbody>() == null)
        {
            gameObject.AddComponent<Rigidbody>();
        }

        GetComponent<Rigidbody>().AddForce(-transform.up * 120);

        DoItemDropChecks();
    }

    /// <summary>
    /// Same as the overload above but pushes with 200 instead of 120; l is not read.
    /// </summary>
    public void DropReset(bool l)
    {
        transform.SetParent(null);

        transform.localScale = defaultScale;
        if (gameObject.GetComponent<Rigidbody>() == null)
        {
            gameObject.AddComponent<Rigidbody>();
        }

        GetComponent<Rigidbody>().AddForce(-transform.up * 200);

        DoItemDropChecks();
    }

    void DoItemDropChecks ()
    {
        if (name == "Melon")
        {
            GetComponent<CapsuleCollider>().enabled = true;
            return;
        }
        BoxCollider b1 = GetComponent<BoxCollider>();
        // The door planks get back the collider they lost while held.
        b1.enabled = b1.enabled || name == "doorPlank" || name == "doorPlank1" || name == "doorPlank2";
    }

    void OnCollisionEnter(Collision c)
    {
        if(c.transform.CompareTag("Floor") && canPlay)
        {
            aud.Play();
            canPlay = false;
        }
    }
}
