using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Hands a level and its prefabs to the custom battle runtime scene across the scene load.
/// </summary>
public static class CustomBattleEditorRuntimeData
{
    public static CustomBattleData currentBattleData;
    public static Dictionary<int, GameObject> unitDictionary;
    public static GameObject characterPrefab;
    public static GameObject targetPrefab;
    // true: the level is opened for play only
    public static bool readOnlyMode;
}
