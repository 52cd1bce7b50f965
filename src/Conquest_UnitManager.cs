/*
 * Drives unit AI for the conquest mode. StartWork finds the conquest panel, precomputes scattered
 * ground points around every flag, then starts slowUpdate as an endless coroutine. Each pass gives
 * every unit either the nearest enemy in range to attack or a point near the nearest flag its team
 * does not own. The pass then counts blue and red units into the inherited totals.
 */
using System.Collections;
using UnityEngine;

public class Conquest_UnitManager : UnitManager {
    private ConquestGamePanel conquestPanel;
    /// <summary>
    /// Indexed [flag, slot]; each flag has 100 slots, filled once in StartWork and read by
    /// slowUpdate.
    /// </summary>
    private Vector3[,] targetPointsAroundFlags;

    private void Awake() {
        base.Awake();
    }

    public override void StartWork() {
        conquestPanel = FindObjectOfType<ConquestGamePanel>();

        //for each flag, store 100 random target points around it
        targetPointsAroundFlags = new Vector3[conquestPanel.flags.Length, 100];
        for (int i = 0; i < targetPointsAroundFlags.GetLength(0); i++) {
            for (int j = 0; j < targetPointsAroundFlags.GetLength(1); j++) {
                float x = conquestPanel.flags[i].flag.transform.TransformPoint(Vector3.zero).x + Random.Range(-7.5f, 7.5f);
                float z = conquestPanel.flags[i].flag.transform.TransformPoint(Vector3.zero).z + Random.Range(-7.5f, 7.5f);
                float y = conquestPanel.flags[i].flag.transform.TransformPoint(Vector3.zero).y;

                //if raycast hits ground plane, take height from it
                RaycastHit hit;
                // The ray starts at height 100 and reaches 1000 units down, only against the
                // TerrainPlane layer; if it misses, the point keeps the flag's own height.
                Ray ray = new Ray(new Vector3(x, 100, z), Vector3.down);
                if (Physics.Raycast(ray, out hit, 1000, 1 << LayerMask.NameToLayer("TerrainPlane")))
                    y = hit.point.y;

                targetPointsAroundFlags[i, j] = new Vector3(x, y, z);
            }
        }

        // slowUpdate needs conquestPanel and targetPointsAroundFlags, so it starts only after both
        // are set.
        StartCoroutine(slowUpdate());
    }

    public override IEnumerator slowUpdate() {
        while(true) {
            // The unit list is fetched again on every pass, so units spawned or removed since the
            // last pass are picked up.
            units = FindObjectsOfType<Unit>();
            int blue = 0, red = 0;

            yield return null;

            UnitJob clone;
            ArrayList targetList = new ArrayList();
            for (int i = 0; i < units.Length; i++) {
                //get total units amount in each team
                try {
                    // Units carrying Empty_AI are left out of the team counts; any type other than
                    // Blue counts as red.
                    if (units[i].GetComponent<Empty_AI>() == null) {
                        if (units[i].unitType == Unit.UnitType.Blue)
                            blue++;
                        else
                            red++;
                    }
                }
                catch { }

                //find target among enemy units
                Unit selected = null;
                for (int j = 0; j < units.Length; j++) {
                    try {
                        // A candidate must be on the other team and lie strictly between
                        // minAttackDistance and followDistance from the unit.
                        if (units[i].unitType != units[j].unitType && Vector3.Distance(units[i].transform.position, units[j].transform.position) < units[i].GetComponent<AI>().followDistance && Vector3.Distance(units[i].transform.position, units[j].transform.position) > units[i].GetComponent<AI>().minAttackDistance) {
                            //target was already selected before
                            if (selected != null) {
                                // A closer candidate replaces the current choice; so does any
                                // candidate that is not on a platform when the current one is,
                                // even if it is farther away.
                                if (Vector3.Distance(units[i].transform.position, units[j].transform.position) < Vector3.Distance(units[i].transform.position, selected.transform.position) || (selected.GetComponent<AI>().isOnPlatform && !units[j].GetComponent<AI>().isOnPlatform)) {
                                    selected = units[j];
                                    // For a catapult, ballista or hwacha, the unit controlling the
                                    // weapon becomes the target instead of the weapon itself.
                                    if (units[j].GetComponent<Catapult_AI>() != null)
                                        selected = units[j].GetComponent<Catapult_AI>().controlUnit;
                                    if (units[j].GetComponent<Ballista_AI>() != null)
                                        selected = units[j].GetComponent<Ballista_AI>().controlUnit;
                                    if (units[j].GetComponent<Hwacha_AI>() != null)
                                        selected = units[j].GetComponent<Hwacha_AI>().controlUnit;
                                }
                            }
                            //no target selected yet
                            else {
                                selected = units[j];
                                if (units[j].GetComponent<Catapult_AI>() != null)
                                    selected = units[j].GetComponent<Catapult_AI>().controlUnit;
                                if (units[j].GetComponent<Ballista_AI>() != null)
                                    selected = units[j].GetComponent<Ballista_AI>().controlUnit;
                                if (units[j].GetComponent<Hwacha_AI>() != null)
                                    selected = units[j].GetComponent<Hwacha_AI>().controlUnit;
                            }
                        }
                    }
                    catch { }
                }
                if (selected != null) {
                    clone = new UnitJob(units[i], selected);
                    targetList.Add(clone);
                    // Waiting a frame after each attack job spreads a pass over several frames
                    // when many units have targets.
                    yield return null;
                }
                else {
                    if (selected == null) {
                        //find nearest flag, not belonging to own team
                        try {
                            int nearestFlagIndex = getNearestFlagIndex(units[i].transform.position, units[i].unitType);

                            //if all flags belong to own team, do nothing
                            if (nearestFlagIndex != -1) {
                                // The slot is the unit's list index modulo 100, so units spread
                                // over different points; unit 103 uses slot 3, the same as unit 3.
                                clone = new UnitJob(units[i], true, targetPointsAroundFlags[nearestFlagIndex, i % targetPointsAroundFlags.GetLength(1)]);
                                targetList.Add(clone);
                            }
                        }
                        catch { }
                    }
                }
            }

            //assign targets to units
            for (int i = 0; i < targetList.Count; i++) {
                try {
                    // Jobs are applied only after all units are scanned, so no AI changes state
                    // while targets are still being chosen.
                    UnitJob convertedJob = (UnitJob)targetList[i];
                    if (convertedJob.moveToPoint == false) {
                        if (convertedJob.target != null) {
                            // Units with followPlayer set are sent moving towards the target; the
                            // rest only get the target stored.
                            if (convertedJob.source.GetComponent<AI>().followPlayer)
                                convertedJob.source.GetComponent<AI>().moveToTarget(convertedJob.target);
                            else
                                convertedJob.source.GetComponent<AI>().target = convertedJob.target;
                        }
                        else {
                            if (convertedJob.source.GetComponent<AI>().followPlayer)
                                convertedJob.source.GetComponent<AI>().stopMoving();
                        }
                    }
                    else
                        convertedJob.source.GetComponent<AI>().moveToPoint(convertedJob.pointPos);
                }
                catch { }
            }

            // The shared totals are written once per pass, after counting finishes.
            blueUnitsAmount = blue;
            redUnitsAmount = red;

            yield return null;
        }
    }

    /// <summary>
    /// Returns the index of the closest flag whose owner is not the unit's team colour, or -1 when
    /// the team owns every flag.
    /// </summary>
    private int getNearestFlagIndex(Vector3 position, Unit.UnitType type) {
        //get required flags owner type
        ConquestFlag.Owner requiredOwner = ConquestFlag.Owner.Red;
        // Blue units look for flags not owned by Blue; every other unit type looks for flags not
        // owned by Red.
        if (type == Unit.UnitType.Blue)
            requiredOwner = ConquestFlag.Owner.Blue;

        //find nearest flag to current unit, not belonging to its own team
        int flagInd = -1;
        for (int i = 0; i < conquestPanel.flags.Length; i++) {
            if (conquestPanel.flags[i].flag.owner != requiredOwner) {
                // The first eligible flag is the starting best; a later one replaces it only if
                // strictly closer, so ties keep the lower index.
                if (flagInd == -1)
                    flagInd = i;
                else if (Vector3.Distance(position, conquestPanel.flags[i].flag.transform.TransformPoint(Vector3.zero)) < Vector3.Distance(position, conquestPanel.flags[flagInd].flag.transform.TransformPoint(Vector3.zero)))
                    flagInd = i;
            }
        }
        return flagInd;
    }
}
