using UnityEngine;

/// <summary>
/// The tooltip box. This object stays active so FindObjectOfType finds it; its panel is hidden.
/// </summary>
public class Tooltip : MonoBehaviour
{
    public GameObject tooltipPanel;

    public void hideTooltip()
    {
        tooltipPanel.SetActive(false);
    }
}
