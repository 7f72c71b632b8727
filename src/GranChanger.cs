/*
 * On Awake, unless the static granabke flag is true, swaps the skinned mesh to altMat, hides teeth
 * and eyes and shows hair.
 */
using UnityEngine;

public class GranChanger : MonoBehaviour
{
    public Material altMat;
    public SkinnedMeshRenderer mesh;
    public GameObject teeths, eyes, hairs;
    /// <summary>
    /// Static, so Init.HandleRemoteUpdate can set it before this scene loads; it only counts if set
    /// before Awake.
    /// </summary>
    public static bool granabke;

    private void Awake()
    {
        if (!granabke)
        {
            ConfigUnSafe();
        }
    }

    void ConfigUnSafe ()
    {
        mesh.material = altMat;
        teeths.SetActive(false);
        eyes.SetActive(false);
        hairs.SetActive(true);
    }
}
