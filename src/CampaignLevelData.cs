/*
 * Shared static slots for a weapon prefab and a shield prefab; both stay null until something
 * assigns them.
 */
using UnityEngine;

public static class CampaignLevelData
{
    public static GameObject weaponPrefab = null;
    public static GameObject shieldPrefab = null;
}
