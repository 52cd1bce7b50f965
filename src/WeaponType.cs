/*
 * Categories a Weapon can be given; None is the Weapon default.
 */
using UnityEngine;

public enum WeaponType {
	None,
	ShortMeleeWeapon,
	LongMeleeWeapon,
    Spear,
    Bow,
    Crossbow,
    HandCannon
}
