using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The custom battle editor, as far as other scenes use it.
/// </summary>
public class CustomBattleEditor : MonoBehaviour
{
    public Dropdown gamemodeDropdown;

    [HideInInspector]
    public bool initialized;

    void Awake()
    {
        initialized = true;
    }

    /// <summary>
    /// Every enemy database entry that has a prefab, by its id; a repeated id keeps the last one.
    /// </summary>
    public static Dictionary<int, GameObject> getTroopDictionary()
    {
        Dictionary<int, GameObject> troops = new Dictionary<int, GameObject>();
        foreach (EnemyDatabase.EnemyDatabaseEnemy enemy in Resources.Load<EnemyDatabase>("CustomAssets/EnemyDatabase").enemies)
        {
            if (enemy.prefab != null)
                troops[enemy.id] = enemy.prefab;
        }
        return troops;
    }
}
