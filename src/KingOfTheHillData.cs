/*
 * Holds static settings for the next King of the Hill match. Init fills in the map and match
 * rules, and the weapon, shield and armor fields are set separately. KingOfTheHillGamePanel reads
 * them to build the match and equip the player.
 */
using UnityEngine;

public static class KingOfTheHillData
{
    public static GameObject mapPrefab;
    public static int playerPerTeam;
    /// <summary>
    /// In minutes; the game panel multiplies it by 60 to get each team's starting seconds.
    /// </summary>
    public static int captureTime;
    public static int respawnTime;
    public static bool fairTeams;

    public static GameObject weaponPrefab;
    public static GameObject shieldPrefab;

    public static bool useHelmet;
    public static bool useChestPlate;
    public static bool useHeavyChestPlate;
    public static bool useArmPlate;
    public static bool useLegPlate;

    public static void Init(GameObject _mapPrefab, int _playerPerTeam, int _captureTime, int _respawnTime, bool _fairTeams)
    {
        mapPrefab = _mapPrefab;
        playerPerTeam = _playerPerTeam;
        captureTime = _captureTime;
        respawnTime = _respawnTime;
        fairTeams = _fairTeams;
    }
}
