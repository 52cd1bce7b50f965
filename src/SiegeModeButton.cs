/*
 * Opens the custom battle editor with its game mode dropdown preset. A click subscribes a one-shot
 * sceneLoaded handler and then starts loading the editor scene asynchronously.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

[RequireComponent(typeof(Button))]
public class SiegeModeButton : MonoBehaviour
{
    // Use this for initialization
    void Start ()
    {
        gameObject.GetComponent<Button>().onClick.AddListener(delegate
        {
            // The handler removes itself once the editor is up, so later scene loads are left
            // alone.
            UnityAction<Scene, LoadSceneMode> onLoaded = null;
            // The variable is declared as null first so this delegate can refer to itself when
            // unsubscribing.
            onLoaded = delegate (Scene scene, LoadSceneMode mode) {
                if (scene.name == "CustomBattleEditor"  && FindObjectOfType<CustomBattleEditor>() != null)
                {
                    SceneManager.sceneLoaded -= onLoaded;
                    // Checks the editor's initialized flag up to 1000 times. Only if it is set is
                    // the dropdown moved to option index 2 and MainMenu unloaded; otherwise
                    // nothing changes.
                    int attempts = 1000;
                    while (!FindObjectOfType<CustomBattleEditor>().initialized)
                    {
                        attempts--;
                        if (attempts == 0)
                            break;
                    }
                    if (FindObjectOfType<CustomBattleEditor>().initialized) {
                        FindObjectOfType<CustomBattleEditor>().gamemodeDropdown.value = 2;
                        SceneManager.UnloadScene("MainMenu");
                    }
                }
            };
            // Subscribed before the load starts so the event cannot be missed.
            SceneManager.sceneLoaded += onLoaded;
            AsyncOperation async = SceneManager.LoadSceneAsync("CustomBattleEditor");
            async.allowSceneActivation = true;
        });
    }
}
