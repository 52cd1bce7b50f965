/*
 * Holds the game's key bindings as static fields and stores them in PlayerPrefs. Each binding is
 * saved as an int under its field's name. loadControls sets any key with no saved value to None.
 * Calling restoreDefaults and then saveControls makes the defaults persist.
 */
using System.Reflection;
using UnityEngine;

public class Controls {
    public static KeyCode attackKey, defendKey, aimKey, throwKey, dropKey, changeViewKey, siegeWeaponKey, pickupShieldKey, pickupWeaponKey, increaseRangeKey, decreaseRangeKey, rotateClockwiseKey, rotateCounterclockwiseKey, deleteKey, cameraUpKey, cameraDownKey;

    /// <summary>
    /// Some defaults share a key: Mouse0 for attack and throw, E for defend and clockwise rotation,
    /// Q for shield pickup and counterclockwise rotation, and X for drop and camera down.
    /// </summary>
    public static void restoreDefaults() {
        attackKey = KeyCode.Mouse0;
        defendKey = KeyCode.E;
        aimKey = KeyCode.Mouse1;
        throwKey = KeyCode.Mouse0;
        dropKey = KeyCode.X;
        changeViewKey = KeyCode.C;
        siegeWeaponKey = KeyCode.G;
        pickupShieldKey = KeyCode.Q;
        pickupWeaponKey = KeyCode.Tab;
        increaseRangeKey = KeyCode.R;
        decreaseRangeKey = KeyCode.F;
        rotateClockwiseKey = KeyCode.E;
        rotateCounterclockwiseKey = KeyCode.Q;
        deleteKey = KeyCode.Delete;
        cameraUpKey = KeyCode.Y;
        cameraDownKey = KeyCode.X;
    }

    public static void loadControls() {
        // Reflection covers every public field, so a new binding field is saved and loaded with no
        // further change here.
        FieldInfo[] fields = typeof(Controls).GetFields();
        foreach (FieldInfo field in fields) {
            if (PlayerPrefs.HasKey(field.Name))
                field.SetValue(null, PlayerPrefs.GetInt(field.Name));
            else
                field.SetValue(null, KeyCode.None);
        }
    }

    public static void saveControls() {
        FieldInfo[] fields = typeof(Controls).GetFields();
        foreach (FieldInfo field in fields) {
            PlayerPrefs.SetInt(field.Name, (int)field.GetValue(null));
        }
    }
}
