using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// Tells whether the pointer is over this UI element.
/// </summary>
public class MouseHoverDetection : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
    public bool IsMouseOverGameObject { get; private set; }

    public void OnPointerEnter(PointerEventData eventData)
    {
        IsMouseOverGameObject = true;
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        IsMouseOverGameObject = false;
    }

    // A hidden element gets no pointer exit, and is not under the pointer either.
    void OnDisable()
    {
        IsMouseOverGameObject = false;
    }
}
