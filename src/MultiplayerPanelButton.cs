using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Opening one panel closes all the others. Every instance must have panel assigned, or the loop
/// throws.
/// </summary>
[RequireComponent(typeof(Button))]
public class MultiplayerPanelButton : MonoBehaviour
{
    public GameObject panel;

    // Use this for initialization
    void Start ()
    {
        gameObject.GetComponent<Button>().onClick.AddListener(delegate {
            foreach (MultiplayerPanelButton b in FindObjectsOfType<MultiplayerPanelButton>())
                if (b != this)
                    b.panel.SetActive(false);

            // Its own panel is toggled, so clicking the open panel's own button closes it.
            panel.SetActive(!panel.activeInHierarchy);
        });
    }
}
