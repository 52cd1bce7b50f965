using UnityEngine;

/// <summary>
/// A ranged weapon; its kind (bow, crossbow, hand cannon) is Weapon.type.
/// </summary>
public class DistanceWeapon : Weapon {

    public GameObject bulletPrefab;
    public GameObject bulletSpawnPosition;
}
