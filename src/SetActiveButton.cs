/*
 * Button that only ever shows its panel. The panel is hidden again when this component is
 * disabled, so it does not outlast the button.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Button))]
public class SetActiveButton : MonoBehaviour
{
    public GameObject panel;

    // Use this for initialization
    void Awake ()
    {
        gameObject.GetComponent<Button>().onClick.AddListener(delegate { if (panel != null) panel.SetActive(true); });
    }

    private void OnDisable()
    {
        if (panel != null)
            panel.SetActive(false);
    }
}
