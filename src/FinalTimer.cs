/*
 * Adds the step time every FixedUpdate, where deltaTime equals fixedDeltaTime, and SetFinalTime
 * prints the running total to one decimal place.
 */
using UnityEngine;
using UnityEngine.UI;

public class FinalTimer : MonoBehaviour
{
    [SerializeField] private Text text;
    public float currentTime;

    private void FixedUpdate()
    {
        currentTime += Time.deltaTime;
    }

    public void SetFinalTime()
    {
        text.text = "Your final time is: " + currentTime.ToString("F1") + " seconds!";
    }
}
