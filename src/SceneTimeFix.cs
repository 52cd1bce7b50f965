/*
 * Persists across scene loads and, after each load, resets the time scale to 1 with a 0.02-second
 * fixed step and records whether the active scene is CustomBattleRuntime; createTrees reads that
 * flag.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class SceneTimeFix : MonoBehaviour
{
    private bool isCustomBattleRuntime;
    public bool IsCustomBattleRuntime
    {
        get { return isCustomBattleRuntime; }
    }

	// Use this for initialization
	void Start ()
    {
        DontDestroyOnLoad(gameObject);
	}

    void OnLevelWasLoaded()
    {
        print("Level loaded, reset Time");
        Time.timeScale = 1;
        Time.fixedDeltaTime = Time.timeScale * 0.02f;

        if(SceneManager.GetActiveScene().name == "CustomBattleRuntime")
        {
            isCustomBattleRuntime = true;
        }
        else
        {
            isCustomBattleRuntime = false;
        }
    }
}
