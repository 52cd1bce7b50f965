using UnityEngine;

/// <summary>
/// The pause menu's state that CursorController reads.
/// </summary>
public class PauseMenu : MonoBehaviour
{
    public bool isSpectating;
    public GameObject backGroundPanel;
}
