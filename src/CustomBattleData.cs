using System;
using System.Collections.Generic;

/// <summary>
/// A custom battle level as XmlSerializer writes it to level files and bundles: the rules, the
/// terrain and the placed objects.
/// </summary>
[Serializable]
public class CustomBattleData
{
    public bool teamkillEnabled;
    public CustomTerrainData terrainData = new CustomTerrainData();
    public List<CustomBattleObject> objects = new List<CustomBattleObject>();

    /// <summary>
    /// A placed troop or object, by its id in the editor's dictionaries.
    /// </summary>
    [Serializable]
    public class CustomBattleObject
    {
        public int id;
        public SerializableVector3 position = new SerializableVector3();
        public SerializableVector3 rotation = new SerializableVector3();
    }

    /// <summary>
    /// The generated terrain: its kind and the seed that rebuilds it.
    /// </summary>
    [Serializable]
    public class CustomTerrainData
    {
        public enum TerrainType { Grassland, Desert, Snow, RedKingdom, Christmasland }

        public TerrainType type;
        public int seed;
    }
}
