/*
 * Asset holding lists of weapon and shield entries, each tied to a prefab and an icon; weapon
 * entries also carry an id and a category. An entry's name is its prefab's name, or empty when no
 * prefab is set. Inside this class, Weapon refers to the nested entry type.
 */
using System;
using UnityEngine;

public class WeaponDatabase : ScriptableObject {

    public Weapon[] weapons;

    public Shield[] shields;

    [Serializable]
    public class Weapon {

        public GameObject prefab;

        public Sprite    icon;

        public int       id;

        public WType     type;

        public string name
        {
            get { return prefab == null ? string.Empty : prefab.name; }
        }

        public enum WType {

            Melee,

            Distance,

            Siege,

            All

        }

    }

    [Serializable]
    public class Shield
    {

        public GameObject prefab;

        public Sprite    icon;

        public string name
        {
            get { return prefab == null ? string.Empty : prefab.name; }
        }

    }
}
