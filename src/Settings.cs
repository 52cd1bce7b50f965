/*
 * Static game settings shared across scenes. The PlayerPrefs toggle and slider components set
 * these fields by name through reflection.
 */
using UnityEngine;

public static class Settings
{
    public static bool noDespawn = false;
    public static bool music = true;
    public static bool soundEffects = true;
    public static bool blood = true;
    public static bool dismemberment = true;
    public static float musicVolume = 1f;
    public static float soundEffectVolume = 1f;
    public static float mouseSensitivity = 5f;
}
