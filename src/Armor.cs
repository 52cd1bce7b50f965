using UnityEngine;

/// <summary>
/// A piece of armour; its default pose is local to the bone it is attached to.
/// </summary>
public class Armor : MonoBehaviour {

    public Vector3 defaultPosition;
    public Vector3 defaultRotation;
}
