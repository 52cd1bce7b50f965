/*
 * Loads the scene named in sceneName when the button is clicked. The name must match a scene in
 * the build settings.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

[RequireComponent(typeof(Button))]
public class SceneLoadButton : MonoBehaviour
{
    public string sceneName;

    // Use this for initialization
    void Start ()
    {
        gameObject.GetComponent<Button>().onClick.AddListener(delegate { buttonClicked(); });
    }

    void buttonClicked()
    {
        SceneManager.LoadScene(sceneName);
    }
}
