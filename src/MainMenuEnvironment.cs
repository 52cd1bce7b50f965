/*
 * Builds a random backdrop for the main menu and keeps small fights going in it. Start generates
 * the environment with a random seed and rain flag, clears trees near a look point, starts a
 * spawning coroutine, then starts the unit manager. Every 7.5 seconds one red and one blue unit
 * are placed 20 units from the look point.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class MainMenuEnvironment : MonoBehaviour
{
    public RandomEnvironmentGenerator environmentGenerator;
    public UnitManager unitManager;

    public GameObject environmentLookPoint;

    // Use this for initialization
    void Start ()
    {
        // The seed falls in -100000 to 99999, and the int overload of Random.Range(0, 2) yields 0
        // or 1, so rain has an even chance.
        int seed = new System.Random().Next(-100000, 100000);
        bool rain = System.Convert.ToBoolean(Random.Range(0, 2));

        environmentGenerator.createEnvironment(true, true, true, true, CustomBattleData.CustomTerrainData.TerrainType.Christmasland, seed, rain);

        // Trees closer than 21 units to the look point are removed, clearing the ground where
        // units appear at 20 units.
        GameObject[] allTrees = GameObject.FindGameObjectsWithTag("Tree");
        for(int i=0;i< allTrees.Length; i++)
            if(Vector3.Distance(allTrees[i].transform.position, environmentLookPoint.transform.position) < 21)
                Destroy(allTrees[i]);

        StartCoroutine(unitSpawnUpdate());

        unitManager.StartWork();
    }

    IEnumerator unitSpawnUpdate()
    {
        EnemyDatabase db = Resources.Load<EnemyDatabase>("CustomAssets/EnemyDatabase");

        // Only units whose prefab has a MeleeAI and no Armor anywhere in its children are used.
        EnemyDatabase.EnemyDatabaseEnemy[] reds = db.getRedUnits().Where(n => n.prefab.GetComponent<MeleeAI>() != null && n.prefab.GetComponentInChildren<Armor>() == null).ToArray();
        EnemyDatabase.EnemyDatabaseEnemy[] blues = db.getBlueUnits().Where(n => n.prefab.GetComponent<MeleeAI>() != null && n.prefab.GetComponentInChildren<Armor>() == null).ToArray();

        while (true)
        {
            spawn(reds, blues);
            yield return new WaitForSeconds(7.5f);
        }
    }

    void spawn(EnemyDatabase.EnemyDatabaseEnemy[] redUnits, EnemyDatabase.EnemyDatabaseEnemy[] blueUnits)
    {
        // Any exception is swallowed. For example, an empty unit list makes the indexing throw,
        // and then no unit after the failing one is placed that round.
        try
        {
            // Red goes along +right or +forward and blue along -right or -forward, each chosen
            // separately, so the two may end up at right angles rather than facing each other.
            Vector3 pos1 = Random.value > 0.5f ? environmentLookPoint.transform.position + environmentLookPoint.transform.right * 20 : environmentLookPoint.transform.position + environmentLookPoint.transform.forward * 20;
            Instantiate(redUnits[Random.Range(0, redUnits.Length)].prefab, pos1, Quaternion.identity);

            Vector3 pos2 = Random.value > 0.5f ? environmentLookPoint.transform.position - environmentLookPoint.transform.right * 20 : environmentLookPoint.transform.position - environmentLookPoint.transform.forward * 20;
            Instantiate(blueUnits[Random.Range(0, blueUnits.Length)].prefab, pos2, Quaternion.identity);
        }
        catch { }
    }
}
