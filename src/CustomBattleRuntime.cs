using UnityEngine;

/// <summary>
/// The script of the "CustomBattleRuntime" scene: plays the level handed over in
/// CustomBattleEditorRuntimeData. It builds the level's terrain, places its troops and the player,
/// and starts the scene's UnitManager, which gives the troops their orders. Without a level it
/// does nothing.
/// </summary>
public class CustomBattleRuntime : MonoBehaviour
{
    public RandomEnvironmentGenerator environmentGenerator;
    public UnitManager unitManager;

    void Start()
    {
        CustomBattleData level = CustomBattleEditorRuntimeData.currentBattleData;
        if (level == null)
        {
            return;
        }

        GameObject terrain = environmentGenerator.createEnvironment(false, true, true, true, level.terrainData.type, level.terrainData.seed, true);

        // Each troop is the unit with its id, at its place and turn.
        foreach (CustomBattleData.CustomBattleObject troop in level.objects)
        {
            Instantiate(CustomBattleEditorRuntimeData.unitDictionary[troop.id], troop.position.UnityVector3, Quaternion.Euler(troop.rotation.UnityVector3));
        }

        // The level says nothing of the player, who starts on top of the terrain's middle.
        Bounds ground = terrain.GetComponent<Collider>().bounds;
        Instantiate(CustomBattleEditorRuntimeData.characterPrefab, new Vector3(ground.center.x, ground.max.y, ground.center.z), Quaternion.identity);

        unitManager.StartWork();
    }
}
