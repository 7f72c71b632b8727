/*
 * Each fixed step while Track is set, turns this object toward target at a height from its own y
 * (negated when Negative is set), and turns its grandparent, if any, toward target on its own
 * level.
 */
using UnityEngine;

public class FollowLook : MonoBehaviour
{
    public bool Track, Negative;

    public Transform target;
    Transform t_, tp_;
    private void Start()
    {
        t_ = transform;
        if(t_.parent != null)
        tp_ = t_.parent.parent;
    }
    private void FixedUpdate()
    {
        if(Track)
        {
            float c = t_.position.y;

            if(Negative)
                c = -c;

            Vector3 pos = new Vector3(target.position.x, c, target.position.z);

            t_.LookAt(pos);

            if (tp_ != null)
            {
                Vector3 posx = new Vector3(target.position.x, tp_.position.y, target.position.z);
                tp_.LookAt(posx);
            }
        }
    }

    public void ReDo()
    {
        Track = false;
    }
}
