using UnityEngine;

public class PauseMenu : MonoBehaviour
{
    private bool paused;
    private float scale;

    public GameObject Options;
    public GameObject Pause;

    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        if(Input.GetKeyDown(KeyCode.Escape))
        {
            paused = !paused;

            // Options is always closed on either toggle so it cannot stay open outside the pause
            // screen.
            Pause.SetActive(paused);
            Options.SetActive(false);

            if (paused)
            {
                scale = Time.timeScale;
                Time.timeScale = 0;
            }
            else
            {
                Time.timeScale = scale;
            }
        }
    }
}
