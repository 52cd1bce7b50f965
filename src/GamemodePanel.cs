using UnityEngine;

/// <summary>
/// Has no behaviour of its own.
/// </summary>
public class GamemodePanel : MonoBehaviour
{
    public GamemodePanel()
    {

    }

    // Use this for initialization
    void Start ()
    {

	}
}
