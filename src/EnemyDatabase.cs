/*
 * Holds an asset-backed list of enemy entries and returns filtered arrays of them. Every getter
 * filters by team colour and skips entries without a prefab. The King of the Hill and Conquest
 * getters also require that mode's flag. Prefab lookup by id takes the first matching entry.
 */
using UnityEngine;
using System.Linq;

public class EnemyDatabase : ScriptableObject {

	[System.Serializable]
	public class EnemyDatabaseEnemy {
		public GameObject prefab;
		public Sprite icon;
		public int id;
		public string description;
		public Unit.UnitType type;

		public bool allowInBeta;
		public bool allowInArena = true;
		public bool allowInConquest = true;
		public bool allowInKingOfTheHill = true;
		public bool allowInMultiplayer = true;

		public bool placeForwardDirection = true;
		
	}

	//Publics
	public EnemyDatabaseEnemy[] enemies;
	
	public EnemyDatabaseEnemy[] getRedUnits(){
		return enemies.Where (n => n.type == Unit.UnitType.Red && n.prefab != null).ToArray();
	}


	public EnemyDatabaseEnemy[] getBlueUnits(){
		return enemies.Where (n => n.type == Unit.UnitType.Blue && n.prefab != null).ToArray();
	}
	
	public EnemyDatabaseEnemy[] getKingOfTheHillRedUnits(){
		return enemies.Where (n => n.type == Unit.UnitType.Red && n.prefab != null && n.allowInKingOfTheHill).ToArray();
	}
	
	
	public EnemyDatabaseEnemy[] getKingOfTheHillBlueUnits(){
		return enemies.Where (n => n.type == Unit.UnitType.Blue && n.prefab != null && n.allowInKingOfTheHill).ToArray();
	}

	public EnemyDatabaseEnemy[] getConquestRedUnits(){
		return enemies.Where (n => n.type == Unit.UnitType.Red && n.prefab != null && n.allowInConquest).ToArray();
	}
	
	
	public EnemyDatabaseEnemy[] getConquestBlueUnits(){
		return enemies.Where (n => n.type == Unit.UnitType.Blue && n.prefab != null && n.allowInConquest).ToArray();
	}
	
	// Database
	public GameObject getPrefab(int id){
		// With duplicate ids, the earliest entry in the array wins.
		EnemyDatabaseEnemy q = enemies.FirstOrDefault(n => n.id == id);
		return q.prefab;
	}
	

}
