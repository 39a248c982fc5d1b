/*
 * Kills any Player-tagged collider entering this trigger and stops the referenced Rigidbody
 * sleeping by zeroing its threshold.
 */
using UnityEngine;

public class DeathZone : MonoBehaviour
{
    [SerializeField] private Rigidbody medusa;

    private void Start()
    {
        medusa.sleepThreshold = 0f;
    }

    private void OnTriggerEnter(Collider other)
    {
        if (other.tag == "Player")
        {
            other.GetComponent<PlayerCont>().Die();
        }
    }
}
