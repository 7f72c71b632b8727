/*
 * Drives a NavMeshAgent character that either chases and hits the Player or, as an ally, chases
 * and damages another GrannyAI. Start caches components and the target, then holds a one-second
 * spawnDelay during which a non-ally does nothing. Each frame until dead is set, Update runs
 * AllyGranny or NormalGranny. Both walk to target, set the walk and idle bools from the remaining
 * distance, and call Attacc. Attacc hits the player or calls RecieveDMG on curGrann. Four hits of
 * 25 kill a character, which leaves deadGran behind and destroys itself.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GrannyAI : MonoBehaviour
{
    #region Private Variables
    UnityEngine.AI.NavMeshAgent nav;
    Player p;
    ModMenu menu;
    CapsuleCollider coll;
    AudioSource aud;
    #endregion

    #region Public Variables
    public Transform target;
    public bool follow = true;

    public float hitRate = 0.6f;
    float nextFireTime;
    bool spawnDelay = true;
    public Animator anim;
    public bool ally;

    bool hit, hasTarget;
    [HideInInspector]
    bool dead;

    float health = 100;
    public GameObject deadGran;

    /// <summary>
    /// The GrannyAI on target, set only when a target exists, either by Cache for an inspector
    /// target or by AllySetup.
    /// </summary>
    GrannyAI curGrann;
    #endregion
    #region Config
    IEnumerator Start()
    {
        Cache();

        yield return new WaitForSeconds(1);
        spawnDelay = false;
    }

    void Cache()
    {
        nav = GetComponent<UnityEngine.AI.NavMeshAgent>();
        p = FindObjectOfType<Player>();
        menu = FindObjectOfType<ModMenu>();
        aud = GetComponent<AudioSource>();
        coll = GetComponent<CapsuleCollider>();

        // A non-ally with no inspector target chases the Player; an ally with no target stays
        // without one until AllySetup finds one.
        if(target == null)
        {
            if(!ally)
            target = p.transform;
        }
        else
            curGrann = target.GetComponent<GrannyAI>();
    }
    #endregion
    #region Ally
    public void AllySetup ()
    {
        if(target == null)
        {

            // Runs Cache here when AllySetup is reached before menu has been cached.
            if (menu == null)
            {
                Cache();
                print("cache bc null");
            }
            // The count of menu.grannys only decides whether to search; the target itself is the
            // object named Granny found in the scene.
            if (menu.grannys.Count > 0)
            {
                target = GameObject.Find("Granny").transform;
                curGrann = target.GetComponent<GrannyAI>();
                hasTarget = true;
            }
        }
    }
    #endregion
    #region Update
    void Update ()
    {
        if (dead)
            return;

        if (ally)
        {
            AllyGranny();
        }
        else
        {
            if (!spawnDelay)
            NormalGranny();
        }
    }
    #endregion
    #region Granny
    //for mod menu
    void AllyGranny()
    {
        if (target != null)
        {
            nav.SetDestination(target.position);
            // Within stopping distance the ally stands and hits at hitRate through StartHittin;
            // farther away it walks.
            if (nav.remainingDistance <= nav.stoppingDistance)
            {
                anim.SetBool("idle", true);
                anim.SetBool("walk", false);

                StartHittin();

            }
            else
            {
                anim.SetBool("idle", false);
                anim.SetBool("walk", true);
            }
        }
        else
        {
            AllySetup();
            if (!anim.GetBool("idle"))
            {
                anim.SetBool("idle", true);
                anim.SetBool("walk", false);
            }
        }
    }

    void NormalGranny ()
    {
        // Recomputed each frame: while the player is invisible, no new destination is set and the
        // animator shows idle.
        follow = !p.invisible;
        if (follow)
        {
            nav.SetDestination(target.position);
            if (nav.remainingDistance <= nav.stoppingDistance)
            {
                anim.SetBool("idle", true);
                anim.SetBool("walk", false);

                // hit allows one Attacc per approach; it is cleared only once the player is out of
                // stopping distance, so the player must leave and be reached again for another
                // hit.
                if (!hit)
                {
                    if (!p.invincible)
                    {
                        if(p.canBeAttacked)
                        {
                        Attacc();
                        }
                    }
                }
                
            }
            else
            {
                anim.SetBool("idle", false);
                anim.SetBool("walk", true);
                if(hit)
                {
                    hit = false;
                    return;
                }
            }
        }
        else
        {
            anim.SetBool("idle", true);
            anim.SetBool("walk", false);
        }
    }

    void StartHittin ()
    {
        // If more than hitRate has passed since nextFireTime, the schedule resets to just before
        // now and this frame does nothing. The next frame hits at once, then every hitRate seconds
        // (0.6 by default).
        if (Time.time - hitRate > nextFireTime)
        {
            nextFireTime = Time.time - Time.deltaTime;
            return;
        }

        if (Time.time > nextFireTime)
        {
            Attacc();
            nextFireTime = Time.time + hitRate;
        }
    }

    void Attacc ()
    {
        hit = true;
        anim.SetTrigger("hit");
        // An ally's hit goes to curGrann, which Cache sets for a target given in the inspector and
        // AllySetup for one it finds.
        if(!ally)
        p.RecieveHit();
        else
            curGrann.RecieveDMG();
    }

    void RecieveDMG()
    {
        // Starting from 100, the fourth hit brings health to 0 and calls Die.
        health -= 25;
        aud.Play();
        anim.SetTrigger("attacked");

        if(health <= 0)
        {
            Die();
        }
    }

    void Die()
    {
        dead = true;
        // Destroy takes effect at the end of the frame; dead keeps Update from running the AI
        // until then.
        Instantiate(deadGran, transform.position, transform.rotation);
        Destroy(gameObject);
    }
    #endregion

    void OnCollisionEnter(Collision collision)
    {
        // &= can only turn the capsule off here and |= in OnCollisionExit can only turn it on, so
        // touching a StairHelper disables it and leaving one enables it.
        coll.enabled &= !collision.transform.CompareTag("StairHelper");
    }

    void OnCollisionExit (Collision collision)
    {
        coll.enabled |= (collision.transform.CompareTag("StairHelper"));
    }
}
