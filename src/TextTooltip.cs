using UnityEngine;

/// <summary>
/// The description text of a UI element.
/// </summary>
public class TextTooltip : MonoBehaviour
{
    public string text;
}
