using System;
using UnityEngine;

/// <summary>
/// Holds the conquest map's flags, which Conquest_UnitManager sends units toward.
/// </summary>
public class ConquestGamePanel : MonoBehaviour
{
    public FlagEntry[] flags;

    [Serializable]
    public class FlagEntry
    {
        public ConquestFlag flag;
    }
}
