/*
 * Flies a joystick-steered body and lands it on surfaces. Update turns stick input into Rigidbody
 * velocity and rotation, and eases the follow camera, the boost multiplier and the buzz pitch
 * toward their targets. OnCollisionEnter lands the body against the contact normal and starts a
 * short dock animation. Lift then attaches or drops the touched object through a FixedJoint.
 * TakeOff plays the dock animation away from the surface and then calls TakeOffFly. The flags
 * isFly, lifted, inContact and dockAnim choose Update's branch each frame, and a Game found by tag
 * holds the pause state and receives AddE/RemE calls.
 */
using UnityEngine;

public class Movement : MonoBehaviour
{
    public GameObject gameOverScreen;
    public GameObject liftButton_off;
    public GameObject liftButton_on;
    public GameObject takeOffButton;
    public bool Zombie;
    public float moveSpeed = 0.5f;
    public SmoothFollow camSF;
    public Animator eyeAnimator;
    public Animator LegsAnimator;
    public Animator wingsAnimator;
    public Animator camAnimator;
    public GameObject player;
    public GameObject innerObject;
    public Vector3 landOffset;
    public LayerMask layerMask;
    public AudioSource mosquitoZumm;
    public ParticleSystem jetFlame;
    Rigidbody rb;

    Vector2 joystickAxis;
    Vector3 forward;

    bool down;
    Vector3 mosquitoRot;
    bool lifted;
    Transform contacted;
    Vector3 playerRotation;
    bool inContact;
    float lastCollide;
    bool inBoost;
    float boostTimer;
    /// <summary>
    /// Camera distance and height that Update eases camSF toward: Lift sets 20 and 7 while
    /// carrying, and 0.5 and 0.2 after dropping.
    /// </summary>
    float targetDistance = 0.5f;
    float targetHeight = 0.2f;
    float targetBoost = 1;
    /// <summary>
    /// Current speed multiplier, eased toward targetBoost at 2 per second, so a jump from 1 to 6
    /// takes 2.5 seconds to reach full.
    /// </summary>
    float boost = 1;
    float targetPitch = 1;
    bool isFly = true;
    Vector3 landedNormal;
    private Game game;
    float prevJoyMagnitude;
    bool dockAnim;
    /// <summary>
    /// Target of the dock Lerp; takeOffOrON is true for landing (0.3 s, stays put) and false for
    /// take-off (0.2 s, then TakeOffFly).
    /// </summary>
    Vector3 dockRefPos = Vector3.zero;
    float dockAnimTimer;
    bool takeOffOrON;
    float targetVelocity = 1;

    public void onAxisChange(Vector2 axis)
    {
        joystickAxis = axis;
    }

    public void MakeZombie()
    {

    }
    void Awake()
    {
        jetFlame.enableEmission = false;
        // The Rigidbody driven by Update belongs to player, not to this object.
        rb = player.transform.GetComponent<Rigidbody>();
        game = GameObject.FindGameObjectWithTag("Game").GetComponent<Game>();
    }

    public void Lift()
    {
        // Only objects tagged liftable or animal can be picked up or dropped; contacted comes from
        // OnCollisionEnter.
        if (contacted.tag != "liftable" && contacted.tag != "animal")
            return;
        if (!lifted)
        {
            takeOffButton.SetActive(false);
            liftButton_off.SetActive(false);
            liftButton_on.SetActive(true);
            // Folds the landed inner tilt into the player's rotation and zeroes the inner
            // rotation, so flight resumes from the landed facing.
            player.transform.rotation = innerObject.transform.rotation;
            targetDistance = 20;
            targetHeight = 7;
            eyeAnimator.SetBool("eyeAnim", true);
            innerObject.transform.localRotation = Quaternion.Euler(new Vector3(0, 0, 0));
            lifted = true;
            isFly = true;
            player.gameObject.GetComponent<SphereCollider>().enabled = false;
            contacted.GetComponent<Rigidbody>().isKinematic = false;
            // The joint ties the carried body to this object's Rigidbody, and the sphere collider
            // is off so the load does not collide with its carrier.
            contacted.gameObject.AddComponent<FixedJoint>().connectedBody = transform.GetComponent<Rigidbody>();
        }
        else
        {
            takeOffButton.SetActive(false);
            liftButton_off.SetActive(false);
            liftButton_on.SetActive(false);
            targetDistance = 0.5f;
            targetHeight = 0.2f;
            contacted.GetComponent<Rigidbody>().isKinematic = false;
            // Removed at once so the object falls free in this same frame.
            DestroyImmediate(contacted.gameObject.GetComponent<FixedJoint>());
            eyeAnimator.SetBool("eyeAnim", false);
            mosquitoZumm.Play();
            lifted = false;
            LegsAnimator.SetBool("legDown", true);
            player.gameObject.GetComponent<SphereCollider>().enabled = true;
            inContact = false;
            // OnCollisionEnter ignores hits for one second after this, so the dropped object
            // cannot trigger an immediate re-landing.
            lastCollide = Time.realtimeSinceStartup;
        }

    }

    public void TakeOffFly()
    {
        isFly = true;
        player.gameObject.GetComponent<SphereCollider>().enabled = true;
        mosquitoZumm.Play();
        player.transform.rotation = innerObject.transform.rotation;
        innerObject.transform.localRotation = Quaternion.Euler(new Vector3(0, 0, 0));
        inContact = false;
    }

    public void TakeOff()
    {
        takeOffOrON = false;
        LegsAnimator.SetBool("legDown", true);
        // Pushes the dock target 0.4 units out along the landed surface normal, moving the body
        // away before flight resumes.
        dockRefPos = transform.position + landedNormal * 0.4f;
        dockAnimTimer = 0;
        dockAnim = true;
        isFly = true;

        takeOffButton.SetActive(false);
        liftButton_off.SetActive(false);
        liftButton_on.SetActive(false);
    }

    public void DockAnim()
    {
        // Callers must set dockRefPos and takeOffOrON before this, because Update reads them once
        // dockAnim is true.
        LegsAnimator.SetBool("legDown", false);
        dockAnimTimer = 0;
        dockAnim = true;
    }

    public void Boost()
    {
        // Restarts the boost window, and Update ends it after 6 seconds of unpaused time.
        boostTimer = 0;
        inBoost = true;
        targetBoost = 6;
        camAnimator.SetTrigger("fizz");
        jetFlame.enableEmission = true;
        targetPitch = 1.4f;
    }
    void OnCollisionExit(Collision other)
    {
        // Only leaving the object currently landed on clears contact.
        if (other.transform == contacted)
        {
            inContact = false;
        }
    }
    void OnCollisionEnter(Collision other)
    {
        // Collisions are ignored while carrying, while already landed, and for one second after a
        // drop.
        if (lifted || inContact || Time.realtimeSinceStartup - lastCollide < 1)
            return;
        if (other.transform.tag == "liftable")
        {
            liftButton_off.SetActive(true);
        }

        if (other.transform.tag == "moveable")
        {
            // Moveable objects are knocked loose with a new Rigidbody and a camera shake, and the
            // body does not land.
            other.gameObject.AddComponent<Rigidbody>();
            camAnimator.SetTrigger("fizz");
            return;
        }
        contacted = other.transform;
        // A human pauses the game and opens the minigame, but the landing below still runs.
        if (contacted.tag == "human")
        {
            game.currentHuman = contacted.GetComponent<Human>();
            game.GamePaused=true;
           StartMiniGame();
        }
        if (contacted.tag == "water")
        {
            Debug.Log("DIEE");
            game.GamePaused = true;
            game.OpenGameOver();
            return;
        }
        mosquitoZumm.Pause();
        LegsAnimator.SetBool("legDown", false);
        inContact = true;
        GetComponent<SphereCollider>().enabled = false;
        if (contacted.gameObject.GetComponent<Rigidbody>())
        {
            contacted.gameObject.GetComponent<Rigidbody>().isKinematic = true;
        }
        float parentRot = transform.eulerAngles.y;
        // LookRotation makes forward the surface normal, and the 90° local X turn below tips local
        // up onto the normal.
        Vector3 sentRot = Quaternion.LookRotation(other.contacts[0].normal, Vector3.up).eulerAngles;
        landedNormal = other.contacts[0].normal;
        player.transform.rotation = Quaternion.Euler(sentRot);

        player.transform.Rotate(90, 0, 0, Space.Self);
        Vector3 innerAngles = Vector3.zero;

        // The yaw difference is undone on the inner object: with a sentRot yaw of 90 and a parent
        // yaw of 30, the inner yaw is -60, keeping the visible heading.
        innerAngles.y = (sentRot.y - parentRot) * -1;

        innerObject.transform.localRotation = Quaternion.Euler(innerAngles);
        isFly = false;
        rb.velocity = Vector3.zero;
        dockRefPos = other.contacts[0].point;
        takeOffOrON = true;
        DockAnim();

        // Animals are grabbed at once, while other surfaces offer the take-off button.
        if (contacted.tag == "animal")
        {
            Lift();
        }
        else
        {
            takeOffButton.SetActive(true);
        }
    }
    void StartMiniGame()
    {
        transform.GetComponent<SphereCollider>().enabled = false;
        game.controlsObject.SetActive(false);
        game.minigameObject.SetActive(true);
    }

    private void Update()
    {
        if (game.GamePaused)
        {
            // While paused, velocity is held at zero and timers, camera and boost all freeze.
            rb.velocity = Vector3.zero;
            return;
        }
        // At 8.5 units per second, going from 0.5 to 20 takes about 2.3 seconds.
        camSF.distance = Mathf.MoveTowards(camSF.distance, targetDistance, Time.deltaTime * 8.5f);
        camSF.height = Mathf.MoveTowards(camSF.height, targetHeight, Time.deltaTime * 3);
        if (inBoost)
        {
            boostTimer += Time.deltaTime;
            if (boostTimer >= 6)
            {
                targetBoost = 1;
                inBoost = false;
                jetFlame.enableEmission = false;
                targetPitch = 1;
            }
        }
        boost = Mathf.MoveTowards(boost, targetBoost, Time.deltaTime * 2);

        mosquitoZumm.pitch = Mathf.MoveTowards(mosquitoZumm.pitch, targetPitch, Time.deltaTime);

        if (dockAnim)
        {
            dockAnimTimer += Time.deltaTime;
            // The Lerp fraction grows with the timer, reaching only 0.15 at 0.3 s, so each frame
            // closes more of the gap without arriving exactly.
            transform.position = Vector3.Lerp(transform.position, dockRefPos, dockAnimTimer / 2);
            if (dockAnimTimer >= (takeOffOrON ? 0.3f : 0.2f))
            {
                dockAnim = false;
                if (!takeOffOrON)
                    TakeOffFly();
            }

            return;
        }
        wingsAnimator.SetBool("wingStop", !isFly);
        // A landed body calls AddE and skips steering; flight calls RemE at double rate, or
        // quadruple while carrying.
        if (!isFly)
        {
           game.AddE(Time.deltaTime);
            return;
        }
        else
        {
            game.RemE(Time.deltaTime * 2);
            if (lifted)
            {
                game.RemE(Time.deltaTime * 2);
            }
        }
       
        forward = player.transform.TransformDirection(Vector3.forward);
        // Example: moveSpeed 0.5 halved while lifted, times boost 6 and timeScale 1, gives speed
        // 1.5 along forward.
        rb.velocity = forward * Time.timeScale * (lifted ? moveSpeed / 2 : moveSpeed) * targetVelocity * boost;
        // Pitch and yaw rates are 100 and 200 degrees per second at full stick, cut to a quarter
        // while carrying.
        player.transform.Rotate(-joystickAxis.y * Time.deltaTime * (lifted ? 25 : 100), joystickAxis.x * Time.deltaTime * (lifted ? 50 : 200), 0);

        playerRotation = player.transform.eulerAngles;
        playerRotation.z = 0;
        Vector3 innerRotation = innerObject.transform.localRotation.eulerAngles;
        // The inner object banks toward -80° times the stick's x value, so full right settles at
        // -80.
        innerRotation.z = Mathf.MoveTowardsAngle(innerObject.transform.localRotation.eulerAngles.z, -joystickAxis.x * 80, Time.deltaTime * (lifted ? 5 : 65));
        innerObject.transform.localRotation = Quaternion.Euler(innerRotation);

        // Euler x lies in [0,360): values up to 180 cap at 45 (nose down), and the rest floor at
        // 335, limiting the climb to 25°.
        if (playerRotation.x <= 180)
        {
            if (playerRotation.x > 45)
            {
                playerRotation.x = 45;
            }

        }
        else if (playerRotation.x < 335)
        {
            playerRotation.x = 335;
        }

        player.transform.rotation = Quaternion.Euler(playerRotation);
        // A stick magnitude jump of more than 0.1 in one frame while carrying drops the load.
        var deltJoyMagnitude = joystickAxis.magnitude - prevJoyMagnitude;
        prevJoyMagnitude = joystickAxis.magnitude;
        if (deltJoyMagnitude > 0.1f && lifted)
        {
            Lift();
        }
    }
}
