/*
 * Drives one track piece or item. Floor pieces scroll toward negative z at speed; obstacles and
 * attackables kill the player on contact; coins give the player a coin on trigger. Any non-floor
 * object hit by a non-player collider plays its effect and destroys itself.
 */
using UnityEngine;

public class ObjectScript : MonoBehaviour
{
    public enum ObjType
    {
        Floor,
        Obstacle,
        Attackable,
        Coin
    }

    [SerializeField] private GameObject effect;

    public ObjType OT;

    /// <summary>
    /// Set by the spawner on creation and on each speed increment, and zeroed when the player dies.
    /// </summary>
    public float speed;

    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        if (OT == ObjType.Floor)
        {
            transform.Translate(Vector3.back * speed * Time.deltaTime);
        }
    }

    public void Delete()
    {
        Destroy(gameObject);
    }

    public void DestroyedObject()
    {
        effect.GetComponent<ParticleSystem>().Play();
        effect.GetComponent<AudioSource>().Play();
    }

    private void OnCollisionEnter(Collision collision)
    {
        if(collision.transform.tag == "Player")
        {
            // Coins and floors do nothing when the player collides with them.
            if(OT == ObjType.Obstacle || OT == ObjType.Attackable)
            {
                collision.gameObject.GetComponent<PlayerCont>().Die();
            }
        }
        else
        {
            if (OT != ObjType.Floor)
            {
                DestroyedObject();
                Delete();
            }
        }
    }

    private void OnTriggerEnter(Collider other)
    {
        if(other.transform.tag == "Player")
        {
            if(OT == ObjType.Coin)
            {
                other.gameObject.GetComponent<PlayerCont>().AddCoin();
                // The coin stays alive: disabling its collider stops a second pickup, hiding child
                // 0's renderer makes it vanish, and its own AudioSource can still play.
                this.gameObject.GetComponent<Collider>().enabled = false;
                this.gameObject.transform.GetChild(0).GetComponent<Renderer>().enabled = false;
                this.gameObject.GetComponent<AudioSource>().Play();
            }
        }
    }
}
