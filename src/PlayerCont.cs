/*
 * Controls the runner. After a 3.5 s start delay it reads input to change among three lanes, jump,
 * attack forward, and spend coins to flip between normal and ghost worlds. Each action runs as a
 * coroutine guarded by a bool (delay, camDelay, atkDelay) that blocks repeats until its wait ends.
 * Die, called by DeathZone and ObjectScript, stops the timer, halts the track and the spawner,
 * then after three seconds shows the restart screen and freezes time. SpendCoins swaps materials,
 * sea objects and floor children, turns the camera 180 degrees about z, and tells the spawner
 * which world to build.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine;

public class PlayerCont : MonoBehaviour
{
    /// <summary>
    /// Duration in seconds of one lane change, not a velocity.
    /// </summary>
    [SerializeField] private float speed;
    [SerializeField] private float jumpForce;
    [SerializeField] private float camSpeed;
    [SerializeField] private float atkCooldown;
    [SerializeField] private float atkRange;
    [SerializeField] private int coinPrice;

    [SerializeField] private Text coinUI;
    [SerializeField] private GameObject restartScreen;
    [SerializeField] private GameObject sea1;
    [SerializeField] private GameObject sea2;

    [SerializeField] private Material ded;

    [SerializeField] private AudioSource death;
    [SerializeField] private AudioSource attack;

    private int coinCount;
    private int flips;

    private bool delay;
    private bool alive;
    /// <summary>
    /// Lanes run 1 to 3 starting in the middle; each change moves x by 3 units.
    /// </summary>
    private float lane = 2;
    /// <summary>
    /// Set back to true only by touching a Floor-tagged object.
    /// </summary>
    private bool onGrounded = true;
    private bool camDelay;
    private bool atkDelay;

    private Rigidbody rb;
    private Animator anim;
    private GameObject cam;

    private bool ghost;

    /// <summary>
    /// Starting materials in GetComponentsInChildren order; ghost mode ends by restoring them by
    /// index, so that order must stay the same.
    /// </summary>
    List<Material> materials;

    // Start is called before the first frame update
    void Start()
    {
        rb = GetComponent<Rigidbody>();
        rb.sleepThreshold = 0;
        cam = GameObject.FindGameObjectWithTag("MainCamera");
        anim = transform.GetChild(0).GetComponent<Animator>();

        // 3.5 s matches the spawner's 3 s slide plus 0.5 s wait, so input starts as the track gets
        // its speed.
        StartCoroutine(InitDelay());

        materials = new List<Material>();
        foreach (Renderer r in transform.GetChild(0).GetComponentsInChildren<Renderer>())
        {

            Debug.Log(r.name);
            materials.Add(r.material);
        }
    }

    // Update is called once per frame
    void Update()
    {
        // Input is ignored before InitDelay ends, after Die, and while timeScale is 0.
        if (alive && Time.timeScale > 0)
        {
            CharMove();
        }
    }

    private void CharMove()
    {
        // Lerp sets delay before its first yield, so a held key starts one lane change per move
        // plus 0.25 s.
        if (Input.GetAxis("Horizontal") > 0 && lane < 3 && !delay)
        {
            StartCoroutine(Lerp(3));
        }
        if (Input.GetAxis("Horizontal") < 0 && lane > 1 && !delay)
        {
            StartCoroutine(Lerp(-3));
        }

        if (Input.GetKeyDown(KeyCode.Space) && onGrounded)
        {
            onGrounded = false;
            anim.SetTrigger("Jump");
            // Adds to the current velocity rather than replacing it.
            rb.velocity += new Vector3(0, jumpForce);
        }

        // camDelay blocks another flip while the camera is still turning.
        if (Input.GetKeyDown(KeyCode.E) && coinCount >= coinPrice && !camDelay)
        {
            anim.SetTrigger("Change");
            SpendCoins();
        }

        // Attacks are unavailable in ghost mode.
        if(Input.GetKeyDown(KeyCode.Keypad1) && !atkDelay && !ghost)
        {
            StartCoroutine(Attack());
        }
    }

    public void Die()
    {
        alive = false;
        GameObject.FindGameObjectWithTag("Time").GetComponent<FinalTimer>().enabled = false;
        anim.SetBool("Death", true);
        // Knock-back up by jumpForce and back by a quarter of it, e.g. jumpForce 8 adds (0, 8,
        // -2).
        rb.velocity += new Vector3(0, jumpForce, -(jumpForce/4));
        death.Play();

        foreach (ObjectScript obj in FindObjectsOfType<ObjectScript>())
        {
            // Zero speed stops every floor; stopping the spawner's coroutines stops further speed
            // increments.
            obj.speed = 0;
            GameObject.FindGameObjectWithTag("Finish").GetComponent<ObjectSpawner>().StopAllCoroutines();
            GameObject.FindGameObjectWithTag("Medusa").GetComponent<Animator>().SetBool("Death", true);
        }

        StartCoroutine(DeathTimer());
    }

    public void AddCoin()
    {
        coinCount++;
        coinUI.text = coinCount.ToString();
    }

    public void SpendCoins()
    {
        // Each call toggles the mode and costs coinPrice either way.
        ghost = !ghost;

        Debug.Log(ghost);
        if (ghost)
        {
            sea1.SetActive(false);
            sea2.SetActive(true);
            foreach(Renderer r in transform.GetChild(0).GetComponentsInChildren<Renderer>())
            {
                r.material = ded;
            }
        }
        else
        {
            sea1.SetActive(true);
            sea2.SetActive(false);

            int index = 0;
            foreach (Renderer r in transform.GetChild(0).GetComponentsInChildren<Renderer>())
            {
                r.material = materials[index];
                index+=1;
            }
        }

        coinCount -= coinPrice;
        coinUI.text = coinCount.ToString();
        StartCoroutine(CameraLerp());

        foreach (GameObject f in GameObject.FindGameObjectsWithTag("Floor"))
        {
            // The parity of flips marks which child is showing: flips 0 hides child 0 and shows
            // child 1, flips 1 the reverse.
            f.transform.GetChild(flips % 2).gameObject.SetActive(false);
            f.transform.GetChild((flips + 1) % 2).gameObject.SetActive(true);
        }
        
        flips++;

        // Odd flips make newly spawned pieces show child 1, matching the floors just switched.
        GameObject.FindGameObjectWithTag("Finish").GetComponent<ObjectSpawner>().underworld = flips % 2 == 1;
    }

    private void OnCollisionEnter(Collision collision)
    {
        if(collision.transform.tag == "Floor")
        {
            onGrounded = true;
        }
    }

    IEnumerator Lerp(float direction)
    {
        delay = true;

        if (direction > 0)
        {
            lane++;
        }
        else
        {
            lane--;
        }

        float timePassed = 0;
        Vector3 initPos = transform.position;

        // Only x is interpolated; y and z follow the current position so jumping and physics still
        // act during the move.
        while (timePassed < speed)
        {
            transform.position = Vector3.Lerp(new Vector3(initPos.x, transform.position.y, transform.position.z),
                                              new Vector3(initPos.x + direction, transform.position.y, transform.position.z),
                                              timePassed/speed);

            timePassed += Time.deltaTime;
            yield return null;
        }

        // Snaps to the exact target because the last frame's fraction stays below 1.
        transform.position = new Vector3(initPos.x + direction, transform.position.y, transform.position.z);

        yield return new WaitForSeconds(0.25f);
        delay = false;
    }

    IEnumerator CameraLerp()
    {
        camDelay = true;

        float camTime = 0;
        Vector3 initRot = cam.transform.rotation.eulerAngles;

        while (camTime < camSpeed)
        {
            // Each flip adds 180 to the Euler z angle, so two flips bring the camera back to its
            // starting angle.
            cam.transform.rotation = Quaternion.Euler(Vector3.Lerp(initRot,
                                                      new Vector3(initRot.x, initRot.y, initRot.z + 180),
                                                      camTime / camSpeed));

            camTime += Time.deltaTime;
            yield return null;
        }
        cam.transform.rotation = Quaternion.Euler(new Vector3(initRot.x, initRot.y, initRot.z + 180));
        
        yield return new WaitForSeconds(0.35f);
        camDelay = false;
    }

    IEnumerator InitDelay()
    {
        yield return new WaitForSeconds(3.5f);

        alive = true;
    }

    IEnumerator Attack()
    {
        atkDelay = true;
        anim.SetTrigger("Attack");

        attack.Play();

        RaycastHit hit;
        // The ray runs along world +z from the player's pivot for atkRange; only Obstacle-tagged
        // hits of type Attackable are destroyed.
        if (Physics.Raycast(transform.position, Vector3.forward, out hit, atkRange) 
            && hit.transform.tag == "Obstacle"
            && hit.transform.GetComponent<ObjectScript>().OT == ObjectScript.ObjType.Attackable)
        {
            hit.transform.GetComponent<ObjectScript>().DestroyedObject();
            hit.transform.GetComponent<ObjectScript>().Delete();
        }

        yield return new WaitForSeconds(atkCooldown);
        atkDelay = false;
    }

    IEnumerator DeathTimer()
    {
        // Scaled time, so this wait ends before timeScale is set to 0 below.
        yield return new WaitForSeconds(3);
        restartScreen.SetActive(true);

        // The timer was disabled in Die, so the shown time stops at the moment of death.
        GameObject.FindGameObjectWithTag("Time").GetComponent<FinalTimer>().SetFinalTime();

        Time.timeScale = 0;
    }

    private void OnDrawGizmos()
    {
        Gizmos.color = Color.red;
        // Draws the attack ray in the editor to show its reach.
        Gizmos.DrawRay(transform.position, Vector3.forward * atkRange);
    }
}
