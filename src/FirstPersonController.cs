/*
 * Moves a rigidbody player from CF2Input axes and keys, with crouch and jump. Collisions with
 * objects tagged Floor and StairHelper keep the grounded flag and the speed up to date. Update
 * reads the C and Space keys. FixedUpdate applies the clamped movement and drives the walk and
 * idle animator bools and the footstep audio through WalkRate. Speed is the one value that
 * crouching, stairs and FixedUpdate all share. walkSpeed holds its starting value so it can be
 * restored.
 */
using UnityEngine;
using ControlFreak2;

[RequireComponent(typeof(Rigidbody))]
[RequireComponent(typeof(AudioSource))]
public class FirstPersonController : MonoBehaviour
{
    #region Private Variables
    Transform myTransform;
    Rigidbody myRigidbody;
    RotateCamera rc;
    AudioSource a;
    Player p;
    CapsuleCollider coll;
    #endregion
    #region Public Variables

    public string moveJoystickName = "Movement";

    public AudioClip walkSound;
    public float walkSoundRate = 0.6f;

    // Float Movement Speed
    public float Speed = 0.05f;
    bool isGrounded;
    public bool crouched;
    public bool canWalk;
    public bool falling;
    public bool grounded;
    float nextFireTime;

    

    /// <summary>
    /// Copied from Speed once in Start; crouch and stair exits restore Speed to this value, so
    /// later inspector edits to Speed are lost on the next restore.
    /// </summary>
    float walkSpeed;
    readonly float stairSpeed = 0.07f;
    readonly float crouchSpeed = 0.02f;

    public Animator anim;
    #endregion

    // Start() is called before the first frame update
    void Start()
    {
        // cache transform
        myTransform = GetComponent<Transform>();
        // cache rigidbody
        myRigidbody = GetComponent<Rigidbody>();
        // cache capsule collider
        coll = GetComponent<CapsuleCollider>();
        // cache 'cam' script
        rc = GetComponent<RotateCamera>();
        // cache audio
        a = GetComponent<AudioSource>();
        //cahce player
        p = GetComponent<Player>();
        // set walkspeed to player set speed
        walkSpeed = Speed;
        // set rotation speed on start
        if (PlayerPrefs.HasKey("rSpeed"))
        {
            // Restores the rotation speed that OnSliderChange saved under the same key in an
            // earlier session.
            rc.RotationSpeed = PlayerPrefs.GetFloat("rSpeed");
        }
    }

    // called when enabled
    void OnEnable()
    {
        // make sure player can walk
        canWalk = true;
    }

    // Update is called once per frame
    void Update()
    {
        if (CF2Input.GetKeyDown(KeyCode.C))
        {
            CrouchToggle();
        }

        if (CF2Input.GetKeyDown(KeyCode.Space))
        {
            Jump();
        }
    }

    // jump
    public void Jump()
    {
        if (grounded)
        {
            // Replaces the whole velocity, so any sideways rigidbody velocity is zeroed and every
            // jump starts at exactly 5 units per second upward.
            myRigidbody.velocity = new Vector3(0, 5, 0);
        }
    }

    // crouch toggle
    public void CrouchToggle()
    {
        // Crouching overrides stairSpeed too, and OnCollisionExit only restores walkSpeed when not
        // crouched, so standing up is what brings walkSpeed back after leaving stairs crouched.
        crouched = !crouched;

        if (crouched)
        {
            Speed = crouchSpeed;
            coll.height = 1;
        }
        else
        {
            Speed = walkSpeed;
            coll.height = 2;
        }
    }

    void FixedUpdate()
    {
        if (canWalk)
        {

            Vector3 moveVec = new Vector3(CF2Input.GetAxis("Horizontal"), 0f, CF2Input.GetAxis("Vertical"));

            // clamp move vec
            moveVec = Vector3.ClampMagnitude(moveVec, Speed);
            // move
            myTransform.Translate(moveVec);

            // Only sideways x input sets walk and plays footsteps; pure forward or back input
            // leaves the animator on idle.
            if (moveVec.x > 0 || moveVec.x < 0)
            {
                if (anim != null)
                {
                    anim.SetBool("walk", true);
                    anim.SetBool("idle", false);
                }

                WalkRate();
            }
            else if (anim != null)
            {
                anim.SetBool("walk", false);
                anim.SetBool("idle", true);
            }
        }
    }

    void OnCollisionEnter(Collision c)
    {
        if (c.transform.CompareTag("StairHelper"))
        {
            if (crouched != true)
            {
                // On stairs the step size rises from the default 0.05 to 0.07 unless the player is
                // crouched.
                Speed = stairSpeed;
            }

            grounded = true;
        }

        if (c.transform.CompareTag("Floor"))
        {
            if (falling)
            {
                falling = false;
            }
            grounded = true;

        }
    }

    void OnCollisionStay(Collision c)
    {
        if (c.transform.CompareTag("Floor"))
        {
            grounded = true;

        }
    }

    void OnCollisionExit(Collision c)
    {
        if (c.transform.CompareTag("StairHelper") && crouched != true)
        {
            Speed = walkSpeed;
        }

        if (c.transform.CompareTag("Floor"))
        {
            grounded = false;

        }
    }

    public void Stop()
    {
        canWalk = false;
        anim.SetBool("idle", true);
        anim.SetBool("walk", false);
        // Disabling the component stops Update and FixedUpdate; OnEnable sets canWalk back to true
        // if it is enabled again.
        enabled = false;
    }

    // called when the custom cam rotation speed slider changes
    //dont remove
    public void OnSliderChange(float f)
    {
        rc.RotationSpeed = f;
        PlayerPrefs.SetFloat("rSpeed", f);
    }

    void SetFall()
    {
        // An invincible player keeps walking while falling; touching Floor clears falling but
        // never sets canWalk back.
        falling = true;
        if (p.invincible != true)
        {
            canWalk = false;
        }
    }

    public void WalkRate()
    {
        // If more than walkSoundRate has passed since nextFireTime, as after a pause in walking,
        // the schedule is reset to just before now and this call plays nothing. Example: rate 0.6,
        // nextFireTime 10, now 11: 10.4 > 10, so it resets and the next call plays at once.
        if (Time.time - walkSoundRate > nextFireTime)
        {
            nextFireTime = Time.time - Time.deltaTime;
            return;
        }

        if (Time.time > nextFireTime)
        {
            a.pitch = Random.Range(0.7f, 1f);
            a.PlayOneShot(walkSound);
            // Following steps then sound at most once per walkSoundRate seconds, each with a
            // random pitch between 0.7 and 1.
            nextFireTime = Time.time + walkSoundRate;
        }
    }
}
