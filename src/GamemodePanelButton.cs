/*
 * Makes game mode buttons act as a group: a click hides the panels of all other such buttons and
 * toggles its own. Each panel starts hidden and is hidden again when its button is disabled.
 */
using UnityEngine;
using UnityEngine.UI;

public class GamemodePanelButton : MonoBehaviour
{
    public GameObject panel;

    // Use this for initialization
    void Start ()
    {
        gameObject.GetComponent<Button>().onClick.AddListener(delegate { buttonClicked(); });
        if (panel != null)
            panel.SetActive(false);
    }

    void buttonClicked()
    {
        foreach (GamemodePanelButton b in FindObjectsOfType<GamemodePanelButton>())
            if (b != this)
                if (b.panel != null)
                    b.panel.SetActive(false);

        panel.SetActive(!panel.activeInHierarchy);
    }

    private void OnDisable()
    {
        if (panel != null)
            panel.SetActive(false);
    }
}
