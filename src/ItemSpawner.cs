/*
 * Keeps hidden template objects and clones them on request, recording each clone so that the
 * newest can be deleted. Start runs ModConfig. ModConfig deactivates each child of items whose
 * name lacks Non and each child of VixObjects, and keeps them in lists that Spawn and SpawnVix
 * index. Each spawn calls TurnOnLine on PlayerMod, hands it the clone as curItem, and adds the
 * clone to clonez. DeleteCloneItem uses clonez as a stack.
 */
using System.Collections.Generic;
using UnityEngine;


public class ItemSpawner : MonoBehaviour
{
    public Transform items;
    [HideInInspector]
    public List<GameObject> clonez = new List<GameObject>();
    public Transform createdOBJS;

    //item stuff
    List<Transform> Spots = new List<Transform>();

    List<Transform> Objects = new List<Transform>();

    List<Transform> VixObjects = new List<Transform>();

    int itemAmt;

    Player p;
    PlayerMod pm;

    // Start is called before the first frame update
    void Start()
    {
        ModConfig();
    }

    void Config()
    {
        int a = 0;
        GameObject[] spotObjects = GameObject.FindGameObjectsWithTag("Spot");

        foreach (GameObject ob in spotObjects)
        {
            Spots.Add(ob.transform);
        }
        foreach (Transform t in items)
        {
            if (!t.name.Contains("Non"))
                Objects.Add(t);
        }

        itemAmt = Objects.Count;

        for (int i = 0; i < itemAmt; i++)
        {
            a = Random.Range(0, Spots.Count);

            while (Spots[a].childCount > 0)
            {
                a = Random.Range(0, Spots.Count);
            }

            Objects[i].SetParent(Spots[a]);
            Objects[i].localPosition = Vector3.zero;
        }
    }
    void ModConfig ()
    {
        p = FindObjectOfType<Player>();
        pm = FindObjectOfType<PlayerMod>();
        createdOBJS = GameObject.Find("CREATEDITEMS").transform;

        foreach (Transform t in items)
        {
            if (!t.name.Contains("Non"))
            {
                Objects.Add(t);
                t.gameObject.SetActive(false);
            }
        }

        foreach (Transform t in GameObject.Find("VixObjects").transform)
        {
            VixObjects.Add(t);
            t.gameObject.SetActive(false);
        }

    }

    public void Spawn (int i)
    {
        // i indexes Objects in items' child order, counting only names without Non; the clone
        // starts inactive like its template, hence SetActive below.
        GameObject go = Instantiate(Objects[i].gameObject);
        pm.TurnOnLine();
        pm.curItem = go.transform;

        // The clone has no parent, so a zero localPosition puts it at the world origin.
        go.transform.localPosition = Vector3.zero;
        go.SetActive(true);

        AddClone(go);
    }
    public void SpawnVix (int i)
    {
        // The template name is reapplied so the clone loses the (Clone) suffix Instantiate adds,
        // which lets the Lamp check below match.
        string name = VixObjects[i].name;
        GameObject go = Instantiate(VixObjects[i].gameObject);
        pm.TurnOnLine();
        pm.curItem = go.transform;
        go.name = name;

        go.transform.localPosition = Vector3.zero;
        // Lamp gets a world rotation of -90 degrees on x; all others get the identity rotation.
        if(name != "Lamp")
        go.transform.localRotation = Quaternion.identity;
        else
        go.transform.rotation = Quaternion.Euler(-90, 0, 0);

        go.SetActive(true);

        AddClone(go);
    }

    public void AddClone (GameObject clone)
    {
        // Duplicates are ignored, so each clone is listed once.
        if(!clonez.Contains(clone))
        clonez.Add(clone);
    }

    public void DeleteCloneItem ()
    {
        if (clonez.Count > 0)
        {
            // Takes the most recent clone, so repeated calls undo spawns in reverse order; with no
            // duplicates, Remove drops this same last entry.
            GameObject obj = clonez[clonez.Count - 1];
            clonez.Remove(obj);
            Destroy(obj);
        }
    }
}
