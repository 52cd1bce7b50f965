/*
 * Stores an id on a scene object for custom battle code.
 */
using UnityEngine;

public class CustomBattleCustomObject : MonoBehaviour {
    public int id;
}
