using UnityEngine;

public class ObjectDespawner : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    private void OnTriggerEnter(Collider other)
    {
        // Anything without an ObjectScript passing through is ignored.
        if(other.GetComponent<ObjectScript>())
        {
            other.GetComponent<ObjectScript>().Delete();
        }
    }
}
