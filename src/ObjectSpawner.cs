/*
 * Builds an endless track. When a Floor-tagged piece leaves this trigger, a random terrain prefab
 * is placed just past it and given the current speed. StartGame first slides the spawner 180 units
 * along z over three seconds, waits half a second, then sets the start speed and starts
 * IncrementSpeed. Update restarts IncrementSpeed whenever it finishes its wait, raising speed
 * every speedIncrementTime seconds and pushing it to all ObjectScripts. The underworld flag, set
 * by PlayerCont, picks which of a new piece's first two children is shown.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ObjectSpawner : MonoBehaviour
{
    [SerializeField] private GameObject[] terrain;
    [SerializeField] private float initObjectSpeed;
    [SerializeField] private float speedIncrementTime;
    [SerializeField] private float speedIncrement;

    public bool underworld;

    private int[] lastSpawned;
    private float realObjectSpeed;

    private bool speedTimer;

    // Start is called before the first frame update
    void Start()
    {
        // These seeded indices only exclude a pick if the terrain array is long enough to contain
        // them.
        lastSpawned = new int[4];
        lastSpawned[0] = 11;
        lastSpawned[1] = 12;
        lastSpawned[2] = 11;
        lastSpawned[3] = 12;

        StartCoroutine(StartGame());
    }

    // Update is called once per frame
    void Update()
    {
        if(speedTimer)
        {
            // IncrementSpeed clears speedTimer before its first yield, so only one run starts per
            // cycle.
            StartCoroutine(IncrementSpeed());
        }
    }

    private int FloorPicker()
    {
        int randTer = Random.Range(0, terrain.Length);

        // Redraws until the index differs from the two latest picks in slots 0 and 1 and the fixed
        // seeds in slots 2 and 3; slot 3 only counts when terrain has more than four entries.
        // Example: picks 5 then 7 exclude both 5 and 7 next.
        while (randTer == lastSpawned[0] || randTer == lastSpawned[1] || randTer == lastSpawned[2]
            || (randTer == lastSpawned[3] && terrain.Length > 4))
        {
            randTer = Random.Range(0, terrain.Length);
        }

        lastSpawned[0] = lastSpawned[1];
        lastSpawned[1] = randTer;

        return randTer;
    }

    IEnumerator IncrementSpeed()
    {
        speedTimer = false;
        realObjectSpeed += speedIncrement;

        foreach(ObjectScript obj in FindObjectsOfType<ObjectScript>())
        {
            obj.speed = realObjectSpeed;
        }

        yield return new WaitForSeconds(speedIncrementTime);

        speedTimer = true;
    }

    IEnumerator StartGame()
    {
        Vector3 initPos = transform.position;
        float timePassed = 0;

        while (timePassed < 3)
        {
            transform.position = Vector3.Lerp(initPos, new Vector3(initPos.x, initPos.y, initPos.z+180), timePassed / 3);
            timePassed += Time.deltaTime;
            yield return null;
        }
        yield return new WaitForSeconds(0.5f);

        realObjectSpeed = initObjectSpeed;
        StartCoroutine(IncrementSpeed());
    }

    private void OnTriggerExit(Collider other)
    {
        if(other.tag == "Floor")
        {
            var clone = Instantiate(terrain[FloorPicker()], transform.position, transform.rotation);
            // x and y reset to 0; z is the leaving piece's far edge plus half its length, e.g.
            // max.z 50 and size.z 20 gives z 60.
            Vector3 pos = new Vector3(0, 0, other.GetComponent<Collider>().bounds.max.z + other.GetComponent<Collider>().bounds.size.z/2);

            if(underworld)
            {
                clone.transform.GetChild(0).gameObject.SetActive(false);
                clone.transform.GetChild(1).gameObject.SetActive(true);
            }

            clone.transform.position = pos;
            clone.GetComponent<ObjectScript>().speed = realObjectSpeed;
        }
    }
}
