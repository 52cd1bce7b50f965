using UnityEngine;

/// <summary>
/// The bones that armour pieces are attached to.
/// </summary>
public class CharacterArmorBones : MonoBehaviour {

    public GameObject head_end;
    public GameObject middle;
    public GameObject rightArm;
    public GameObject leftArm;
    public GameObject rightLeg;
    public GameObject leftLeg;
}
