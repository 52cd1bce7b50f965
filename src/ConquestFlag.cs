using UnityEngine;

/// <summary>
/// A flag of the conquest mode and the side that holds it.
/// </summary>
public class ConquestFlag : MonoBehaviour
{
    public enum Owner { Blue, Red }

    public Owner owner;
}
