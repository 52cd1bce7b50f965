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
    /// True from a melee attack() until CharacterMovementController.AttackFinished sets
    /// "IsAttacking" back to 0. A dead character (its Animator removed) never attacks.
    /// </summary>
    public bool AttackAllowed {
        get {
            Animator an = GetComponent<Animator>();
            return an != null && an.GetInteger("IsAttacking") != 0;
        }
    }

    /// <summary>
    /// A ranged weapon held (bow, sling, crossbow, hand cannon) shoots; anything else swings.
    /// </summary>
    public void attack() {
        Animator an = GetComponent<Animator>();
        WeaponType held = (WeaponType) an.GetInteger("WeaponType");
        if (held == WeaponType.Bow || held == WeaponType.Crossbow || held == WeaponType.HandCannon) {
            an.SetBool("IsShooting", true);
        } else {
            an.SetInteger("IsAttacking", 1);
        }
    }

    /// <summary>
    /// Records the kind of the held weapon; null means fists.
    /// </summary>
    public void WeaponChanged(Weapon weapon) {
        GetComponent<Animator>().SetInteger("WeaponType", (int) (weapon == null ? WeaponType.None : weapon.type));
    }
}
