/*
 * Packs several saved custom battle files into one XML level bundle and reads such bundles back.
 * createBundle deserializes each level file, wraps the results as numbered levels with a fixed
 * author and version, and serializes the bundle to the save path. loadBundle does the reverse for
 * a single file. Both methods read through createXmlReader.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using UnityEngine;

[Serializable]
public class LevelBundle
{
    public string bundleName = "Bundle";
    public string bundleAuthor = "Sam Example";
    public string bundleVersion = "1.0";
    public string bundleDescription;
    public Level[] levels;

    public LevelBundle(string bundleName, string bundleAuthor, string bundleVersion, string bundleDescription, Level[] levels)
    {
        this.bundleName = bundleName;
        this.bundleAuthor = bundleAuthor;
        this.bundleVersion = bundleVersion;
        this.bundleDescription = bundleDescription;
        this.levels = levels;
    }

    /// <summary>
    /// XmlSerializer needs a parameterless constructor to build objects while reading; the same
    /// holds for Level.
    /// </summary>
    public LevelBundle()
    {
    }

    [Serializable]
    public class Level
    {
        public string levelName;
        public CustomBattleData levelData;

        public Level(string levelName, CustomBattleData levelData)
        {
            this.levelName = levelName;
            this.levelData = levelData;
        }

        public Level()
        {
        }
    }
}

public static class LevelBundleHelper
{
    /// <summary>
    /// Levels are named by position, so the first path becomes Level-1. Reading or writing errors
    /// propagate to the caller; otherwise the method returns true.
    /// </summary>
    public static bool createBundle(string bundleName, string bundleDescription, string[] levelPaths, string savePath)
    {
        List<LevelBundle.Level> levels = new List<LevelBundle.Level>();

        for (int i = 0; i< levelPaths.Length; i++)
        {
            // CustomBattleObject and CustomTerrainData are passed as extra types the serializer
            // must know when reading a level.
            XmlSerializer serializer = new XmlSerializer(typeof(CustomBattleData), new System.Type[]{typeof(CustomBattleData.CustomBattleObject), typeof(CustomBattleData.CustomTerrainData)});

            using (StreamReader reader = new StreamReader(levelPaths[i]))
            {
                CustomBattleData levelData = (CustomBattleData)serializer.Deserialize(createXmlReader(reader));

                levels.Add(new LevelBundle.Level("Level-" + (i + 1), levelData));
            }
        }

        LevelBundle bundle = new LevelBundle(bundleName, "Sam Example", "1.0", bundleDescription, levels.ToArray());

        XmlSerializer serializer2 = new XmlSerializer(typeof(LevelBundle));

        using (StreamWriter writer = new StreamWriter(savePath))
        {
            serializer2.Serialize(writer, bundle);
        }

        return true;
    }

    public static LevelBundle loadBundle(string path)
    {
        // The bundle and all nested level types are registered so the embedded battle data can be
        // read back.
        XmlSerializer serializer = new XmlSerializer(typeof(LevelBundle), new Type[] { typeof(LevelBundle.Level), typeof(CustomBattleData), typeof(CustomBattleData.CustomBattleObject), typeof(CustomBattleData.CustomTerrainData) });

        using (StreamReader reader = new StreamReader(path))
        {
            return (LevelBundle)serializer.Deserialize(createXmlReader(reader));
        }
    }

    /// <summary>
    /// Document type declarations are ignored and no resolver is set, so no external entities or
    /// DTDs are loaded while reading.
    /// </summary>
    static XmlReader createXmlReader(TextReader reader)
    {
        XmlReaderSettings settings = new XmlReaderSettings();
        settings.DtdProcessing = DtdProcessing.Ignore;
        settings.XmlResolver = null;
        return XmlReader.Create(reader, settings);
    }
}
