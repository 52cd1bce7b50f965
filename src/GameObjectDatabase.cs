/*
 * Asset holding an inspector-edited array of game object references.
 */
using UnityEngine;

public class GameObjectDatabase : ScriptableObject {

	public GameObject[] objects;
	
}
