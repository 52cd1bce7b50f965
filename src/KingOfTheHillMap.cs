/*
 * Holds a map prefab's team spawn markers, hill marker and terrain type for the game panel.
 */
using UnityEngine;

public class KingOfTheHillMap : MonoBehaviour
{
    public GameObject[] spawnPoints_blue;
    public GameObject[] spawnPoints_red;
    public GameObject hillPoint;

    public CustomBattleData.CustomTerrainData.TerrainType terrainType;
}
