/*
 * Drives unit AI for King of the Hill. StartWork, called once the game panel has spawned the flag,
 * scatters 100 ground-level target points around the flag and starts slowUpdate. slowUpdate loops
 * forever: it refreshes the unit list, pairs each unit with the nearest enemy within its attack
 * range, and sends unpaired units to a flag point. It then pushes these jobs onto each unit's AI
 * and publishes both teams' unit counts.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// An extended UnitManager class which assigns targets dynamically to units
/// </summary>
public class KingOfTheHill_UnitManager : UnitManager
{
    KingOfTheHillGamePanel kingOfTheHillPanel;
    /// <summary>
    /// Points around the flag; the unit at list index i goes to point i % 100, so with 150 units,
    /// unit 120 uses point 20.
    /// </summary>
    Vector3[] targetPointsAroundFlag;

    void Awake()
    {
        base.Awake();
    }

    /// <summary>
    /// at game start the target points around the flag are calculated
    /// and the CoRoutine that pairs units with their targets is started
    /// </summary>
    public override void StartWork()
    {
        kingOfTheHillPanel = FindObjectOfType<KingOfTheHillGamePanel>();

        targetPointsAroundFlag = new Vector3[100];

        for (int i = 0; i < targetPointsAroundFlag.Length; i++)
        {
            // Each point is a random offset of up to 7.5 units in x and z from the flag mesh's
            // world position.
            float targetX = kingOfTheHillPanel.OwnerFlag.transform.TransformPoint(Vector3.zero).x + UnityEngine.Random.Range(-7.5f, 7.5f);
            float targetZ = kingOfTheHillPanel.OwnerFlag.transform.TransformPoint(Vector3.zero).z + UnityEngine.Random.Range(-7.5f, 7.5f);
            float targetY = kingOfTheHillPanel.OwnerFlag.transform.TransformPoint(Vector3.zero).y;

            // Casts down from height 100 for 1000 units against the TerrainPlane layer only,
            // placing the point on the ground; if nothing is hit, the flag's own height is kept.
            if (Physics.Raycast(new Ray(new Vector3(targetX, 100f, targetZ), Vector3.down), out RaycastHit hit, 1000f, 1 << LayerMask.NameToLayer("TerrainPlane")))
            {
                targetY = hit.point.y;
            }

            targetPointsAroundFlag[i] = new Vector3(targetX, targetY, targetZ);
        }

        StartCoroutine(slowUpdate());
    }

    /// <summary>
    /// Continuously pairs every unit with the closest enemy in range.
    /// Units without a target are sent to a point around the flag.
    /// </summary>
    /// <returns></returns>
    public override IEnumerator slowUpdate()
    {
        while (true)
        {
            // find new pairs
            units = FindObjectsOfType<Unit>();

            int blue = 0;
            int red = 0;

            yield return null;

            List<UnitJob> targetList = new List<UnitJob>();

            for (int i = 0; i < units.Length; i++)
            {
                Unit selected = null;

                // count units
                try
                {
                    // Empty_AI units are left out of the counts, the same as in the game panel's
                    // count of units on the hill.
                    if (units[i].GetComponent<Empty_AI>() == null)
                    {
                        if (units[i].unitType == Unit.UnitType.Blue)
                        {
                            blue++;
                        }
                        else
                        {
                            red++;
                        }
                    }
                }
                catch { }

                for (int z = 0; z < units.Length; z++)
                {
                    try
                    {
                        // A candidate is any unit of a different type that is farther away than
                        // this unit's AI minAttackDistance and closer than its followDistance. An
                        // exception, such as a unit with no AI component, skips only that pair.
                        if (units[i].unitType != units[z].unitType &&
                            (Vector3.Distance(units[i].transform.position, units[z].transform.position) < units[i].GetComponent<AI>().followDistance)
                            && Vector3.Distance(units[i].transform.position, units[z].transform.position) > units[i].GetComponent<AI>().minAttackDistance)
                        {
                            // unit found
                            if (selected != null)
                            {
                                // A closer candidate replaces the current pick, and so does any
                                // candidate that is off a platform when the current pick is on
                                // one, whatever the distance.
                                if (Vector3.Distance(units[i].transform.position, units[z].transform.position) < Vector3.Distance(units[i].transform.position, selected.transform.position) || (selected.GetComponent<AI>().isOnPlatform && !units[z].GetComponent<AI>().isOnPlatform))
                                {
                                    selected = units[z];
                                    // For catapult, ballista and hwacha units, the target becomes
                                    // their controlUnit; if more than one applies, the last check
                                    // wins, and later distance comparisons use that controlUnit's
                                    // position.
                                    if (units[z].GetComponent<Catapult_AI>() != null)
                                    {
                                        selected = units[z].GetComponent<Catapult_AI>().controlUnit;
                                    }
                                    if (units[z].GetComponent<Ballista_AI>() != null)
                                    {
                                        selected = units[z].GetComponent<Ballista_AI>().controlUnit;
                                    }
                                    if (units[z].GetComponent<Hwacha_AI>() != null)
                                    {
                                        selected = units[z].GetComponent<Hwacha_AI>().controlUnit;
                                    }
                                }
                            }
                            else
                            {
                                selected = units[z];
                                if (units[z].GetComponent<Catapult_AI>() != null)
                                {
                                    selected = units[z].GetComponent<Catapult_AI>().controlUnit;
                                }
                                if (units[z].GetComponent<Ballista_AI>() != null)
                                {
                                    selected = units[z].GetComponent<Ballista_AI>().controlUnit;
                                }
                                if (units[z].GetComponent<Hwacha_AI>() != null)
                                {
                                    selected = units[z].GetComponent<Hwacha_AI>().controlUnit;
                                }
                            }
                        }
                    }
                    catch { }
                }

                // resulted in a valid pair? add it to list
                if (selected != null)
                {
                    targetList.Add(new UnitJob(units[i], selected));
                    // Yields after each paired unit, so one pass over many units is spread across
                    // frames while units keep moving and dying.
                    yield return null;
                }
                else
                {
                    // if unit didnt find a pair, send it to a point around the flag
                    if (selected == null)
                    {
                        try
                        {
                            // Past the 100 flag points, the points are used again from the first.
                            targetList.Add(new UnitJob(units[i], true, targetPointsAroundFlag[i % targetPointsAroundFlag.Length]));
                        }
                        catch { }
                    }
                }
            }

            // iterate through the list of work and push it onto appropriate units
            for (int i = 0; i < targetList.Count; i++)
            {
                try
                {
                    if (!targetList[i].moveToPoint)
                    {
                        // The target can be null here if the chosen unit was destroyed during the
                        // yields above; in that case a following unit is stopped.
                        if (targetList[i].target != null)
                        {
                            // assign as target
                            if (targetList[i].source.GetComponent<AI>().followPlayer)
                            {
                                // Units with followPlayer set walk to the target; all other units
                                // only have it assigned as their AI target.
                                targetList[i].source.GetComponent<AI>().moveToTarget(targetList[i].target);
                            }
                            else
                            {
                                targetList[i].source.GetComponent<AI>().target = targetList[i].target;
                            }
                        }
                        else
                        {
                            if (targetList[i].source.GetComponent<AI>().followPlayer)
                            {
                                targetList[i].source.GetComponent<AI>().stopMoving();
                            }
                        }
                    }
                    else
                    {
                        targetList[i].source.GetComponent<AI>().moveToPoint(targetList[i].pointPos);
                    }
                }
                catch { }
            }

            // Counts are published only at the end of a full pass, so they can lag behind the live
            // unit list.
            blueUnitsAmount = blue;
            redUnitsAmount = red;

            yield return null;
        }
    }
}
