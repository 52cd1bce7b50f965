/*
 * Runs an endless coroutine that takes a snapshot of every Unit in the scene and counts the units
 * on each team. For each unit it picks an enemy to attack, or a point to walk to, and queues that
 * choice as a UnitJob. It applies all the jobs only after the scan ends, then publishes the team
 * counts. A pass spans several frames, and empty catch blocks skip any unit whose lookups throw.
 * Nothing runs until StartWork is called, either directly or from Awake when autoStart is set.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class UnitManager : MonoBehaviour {
	
	[HideInInspector]
	public Unit[] units;
	public bool autoStart = false;

	/// <summary>
	/// Both team counts keep the value 1 set in Awake until the first full pass finishes.
	/// </summary>
	[HideInInspector]
	public int blueUnitsAmount = 1;
	
	[HideInInspector]
	public int redUnitsAmount = 1;
	
	public void Awake() {
		blueUnitsAmount = 1;
		redUnitsAmount = 1;
		if (autoStart) {
			StartWork();
		}
	}
	
	public virtual void StartWork() {
		// The coroutine handle is not kept, so each call starts another independent scanning loop.
		StartCoroutine(slowUpdate());
	}
	
	public virtual IEnumerator slowUpdate() {
		while (true) {
			units = FindObjectsOfType<Unit>();
			int blue = 0;
			int red = 0;
			yield return null;
			List<UnitJob> targetList = new List<UnitJob>();
			for (int i = 0; i < units.Length; i++) {
				Unit selected = null;
				// Units with Empty_AI are left out of the counts, and any unit that is not Blue
				// counts as red. A throw, such as one from a destroyed unit, is swallowed.
				try {
					if (units[i].GetComponent<Empty_AI>() == null) {
						if (units[i].unitType == Unit.UnitType.Blue) {
							blue++;
						}
						else {
							red++;
						}
					}
				}
				catch {}
				for (int a = 0; a < units.Length; a++) {
					try {
						// An enemy is a candidate when it is closer than this unit's AI
						// followDistance and farther than its minAttackDistance. A unit without an
						// AI throws here, and that pair is skipped.
						if (units[i].unitType != units[a].unitType && Vector3.Distance(units[i].transform.position, units[a].transform.position) < units[i].GetComponent<AI>().followDistance && Vector3.Distance(units[i].transform.position, units[a].transform.position) > units[i].GetComponent<AI>().minAttackDistance) {
							if (selected != null) {
								// Switches to a candidate that is closer, or to any candidate off
								// a platform when the current pick is on one. For example, a pick
								// at 10 on a platform loses to a candidate at 15 off it. The
								// distance is measured to the current pick, which may already be a
								// control unit.
								if (Vector3.Distance(units[i].transform.position, units[a].transform.position) < Vector3.Distance(units[i].transform.position, selected.transform.position) || (selected.GetComponent<AI>().isOnPlatform && !units[a].GetComponent<AI>().isOnPlatform)) {
									selected = units[a];
									// For a catapult, ballista or hwacha target, the stored pick
									// becomes that machine's controlUnit. If a unit has several of
									// these components, the hwacha one wins because it is checked
									// last.
									if (units[a].GetComponent<Catapult_AI>() != null) {
										selected = units[a].GetComponent<Catapult_AI>().controlUnit;
									}
									if (units[a].GetComponent<Ballista_AI>() != null) {
										selected = units[a].GetComponent<Ballista_AI>().controlUnit;
									}
									if (units[a].GetComponent<Hwacha_AI>() != null) {
										selected = units[a].GetComponent<Hwacha_AI>().controlUnit;
									}
								}
							}
							else {
								selected = units[a];
								if (units[a].GetComponent<Catapult_AI>() != null) {
									selected = units[a].GetComponent<Catapult_AI>().controlUnit;
								}
								if (units[a].GetComponent<Ballista_AI>() != null) {
									selected = units[a].GetComponent<Ballista_AI>().controlUnit;
								}
								if (units[a].GetComponent<Hwacha_AI>() != null) {
									selected = units[a].GetComponent<Hwacha_AI>().controlUnit;
								}
							}
						}
					}
					catch {}
				}
				if (selected != null) {
					targetList.Add(new UnitJob(units[i], selected));
					// Waits a frame after each unit that found a target, which spreads the scan
					// over frames.
					yield return null;
				}
				else {
					if (selected == null) {
						// Fallback with no upper range, used only by AIs with
						// moveSlowlyTowardsFarTargets. It picks the nearest enemy beyond
						// minAttackDistance and ignores the platform preference.
						for (int a = 0; a < units.Length; a++) {
							try {
								if (units[i].unitType != units[a].unitType && units[i].GetComponent<AI>().moveSlowlyTowardsFarTargets && Vector3.Distance(units[i].transform.position, units[a].transform.position) > units[i].GetComponent<AI>().minAttackDistance) {
									if (selected != null) {
										if (Vector3.Distance(units[i].transform.position, units[a].transform.position) < Vector3.Distance(units[i].transform.position, selected.transform.position)) {
											selected = units[a];
											if (units[a].GetComponent<Catapult_AI>() != null) {
												selected = units[a].GetComponent<Catapult_AI>().controlUnit;
											}
											if (units[a].GetComponent<Ballista_AI>() != null) {
												selected = units[a].GetComponent<Ballista_AI>().controlUnit;
											}
											if (units[a].GetComponent<Hwacha_AI>() != null) {
												selected = units[a].GetComponent<Hwacha_AI>().controlUnit;
											}
										}
									}
									else {
										selected = units[a];
										if (units[a].GetComponent<Catapult_AI>() != null) {
											selected = units[a].GetComponent<Catapult_AI>().controlUnit;
										}
										if (units[a].GetComponent<Ballista_AI>() != null) {
											selected = units[a].GetComponent<Ballista_AI>().controlUnit;
										}
										if (units[a].GetComponent<Hwacha_AI>() != null) {
											selected = units[a].GetComponent<Hwacha_AI>().controlUnit;
										}
									}
								}
							}
							catch {}
						}
						if (selected != null) {
							
							try {
								// Stores the enemy's position at this moment, so the unit walks to
								// that spot instead of chasing the enemy.
								targetList.Add(new UnitJob(units[i], true, selected.transform.position));
							}
							catch {}
						}
					}
				}
			}
			// Units with followPlayer are sent toward their target, while the others only have
			// target assigned. If a target compares equal to null by now, as a destroyed Unity
			// object does, a following unit stops.
			for (int i = 0; i < targetList.Count; i++) {
				try {
					if (!targetList[i].moveToPoint) {
						if (targetList[i].target != null) {
							if (targetList[i].source.GetComponent<AI>().followPlayer) {
								targetList[i].source.GetComponent<AI>().moveToTarget(targetList[i].target);
							}
							else {
								targetList[i].source.GetComponent<AI>().target = targetList[i].target;
							}
						}
						else {
							if (targetList[i].source.GetComponent<AI>().followPlayer) {
								targetList[i].source.GetComponent<AI>().stopMoving();
							}
						}
					}
					else {
						targetList[i].source.GetComponent<AI>().moveToPoint(targetList[i].pointPos);
					}
				}
				catch {}
			}
			blueUnitsAmount = blue;
			redUnitsAmount = red;
			yield return null;
		}
	}
	
	/// <summary>
	/// Either an attack job (source and target) or a move job (moveToPoint and pointPos). The
	/// parameterless constructor leaves every field at its default.
	/// </summary>
	public sealed class UnitJob {
		public Unit source;
		public Unit target;
		public bool moveToPoint;
		public Vector3 pointPos;

        public UnitJob(Unit source, bool moveToPoint, Vector3 pointPos)
        {
            this.source = source;
            this.moveToPoint = moveToPoint;
            this.pointPos = pointPos;
        }
		public UnitJob(Unit source, Unit target) {
			this.source = source;
			this.target = target;
			moveToPoint = false;
		}

        public UnitJob(){}
	}
}
