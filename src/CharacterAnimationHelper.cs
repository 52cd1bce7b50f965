using UnityEngine;

/// <summary>
/// Drives the character's Animator for attacks and the held weapon kind, and names the bones the
/// aiming and the shield hold use.
/// </summary>
[RequireComponent(typeof(Animator))]
public class CharacterAnimationHelper : MonoBehaviour {

    public Transform headBone;
    public Transform leftHandBone;

    /// <summary>
    /// True from attack() until CharacterMovementController.AttackFinished sets "IsAttacking" back
    /// to 0. A dead character (its Animator removed) never attacks.
    /// </summary>
    public bool AttackAllowed {
        get {
            Animator an = GetComponent<Animator>();
            return an != null && an.GetInteger("IsAttacking") != 0;
        }
    }

    public void attack() {
        GetComponent<Animator>().SetInteger("IsAttacking", 1);
    }

    /// <summary>
    /// Records the kind of the held weapon; null means fists.
    /// </summary>
    public void WeaponChanged(Weapon weapon) {
        GetComponent<Animator>().SetInteger("WeaponType", (int) (weapon == null ? WeaponType.None : weapon.type));
    }
}
