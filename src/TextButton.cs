/*
 * Gives any UI object, such as plain text, a click event raised through the pointer click handler.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.Events;

public class TextButton : MonoBehaviour, IPointerClickHandler
{
    public UnityEvent onClick = new UnityEvent();

    public void OnPointerClick(PointerEventData data)
    {
        if (onClick != null)
            onClick.Invoke();
    }
}
