/*
 * Keeps one manager alive across scene loads and holds shared settings: a static volume pushed to
 * every loaded AudioSource, fullscreen resolution choice, quitting, and scene loading. The newest
 * enabled instance replaces the previously kept one.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class GameManager : MonoBehaviour
{
    public static float generalVolume = 1f;
    private static GameManager kept;

    private void OnEnable()
    {
        DontDestroyOnLoad(gameObject);
        // An older survivor from a previous scene is destroyed, so only the newest instance stays.
        if (kept && kept != this)
        {
            Destroy(kept.gameObject);
        }
        kept = this;
    }

    public static void ChangeResolution(int resolutionIndex)
    {
        Resolution r = Screen.resolutions[resolutionIndex];
        Screen.SetResolution(r.width, r.height, true);
    }

    private void Awake()
    {
        // Awake runs in each newly loaded scene, so sources there pick up the static volume.
        ChangeVolume(generalVolume);
    }

    public void CloseGame()
    {
        Application.Quit();
    }

    public void ChangeScene(int sceneNum)
    {
        SceneManager.LoadScene(sceneNum);
    }

    public void ChangeScene(string sceneName)
    {
        // Resetting timeScale undoes the freeze from death or pausing; the int overload leaves
        // timeScale as it is.
        Time.timeScale = 1;
        SceneManager.LoadScene(sceneName);
    }

    public void RestartScene()
    {
        Time.timeScale = 1;
        SceneManager.LoadScene(SceneManager.GetActiveScene().name);
    }
    
    public void ChangeVolume(float value)
    {
        generalVolume = value;
        foreach (var s in FindObjectsOfType<AudioSource>())
        {
            s.volume = value;
        }
    }
}
