/*
 * Deals damage when a held or thrown weapon collides with something. Start snaps a parented weapon
 * into its hold pose, arms it and records the root object as its owner. OnCollisionEnter runs a
 * chain of early exits, scales damage for armor, then applies it according to what the root of the
 * hit object carries. A damageCooldown, counted down in Update and in each collision, throttles
 * repeated hits. throwWeapon, resetWeapon, pickedUpWeapon and DestroyWeapon cover release, drop
 * and a timed despawn.
 */
using UnityEngine;
using Random = UnityEngine.Random;

[RequireComponent(typeof(Collider))]
public class Weapon : MonoBehaviour {
	
	[Header("Graphics")]
	public WeaponType type = WeaponType.None;
	
	public Vector3 defaultHoldRotation;
	public Vector3 defaultHoldPosition;
	
	[Header("Settings")]
	public float damage;
	public bool deactivated = true;
	public bool createBloodSplash = false;
	public bool cutEnemy = true;
	private float damageCooldown = 0f;
	[Tooltip("Wenn Waffe kein eigenes Objekt hat")]
	public bool dontChangePosition = false;
	public bool isThrowing = false;
	public bool ignoreOtherWeaponHit = false;
	private GameObject player;

    private HUD hud;

    [HideInInspector] public GameObject currentOwner;
    /// <summary>
    /// Earlier holders of the weapon; hits on them are ignored until resetWeapon clears both
    /// fields.
    /// </summary>
    [HideInInspector] public GameObject lastOwner;
    [HideInInspector] public GameObject secondLastOwner;
	[HideInInspector]
	public bool blockStart = false;
    public const bool hitOnAnimateOnly = true;

    private SceneTimeFix sceneTimeFix;

	public virtual void Start() {
		// When blockStart is set before Start runs, the weapon keeps its pose, stays deactivated
		// and never looks up SceneTimeFix.
		if (blockStart) {
			return;
		}
		if (gameObject.transform.parent != null) {
            gameObject.transform.localPosition = defaultHoldPosition;
            gameObject.transform.localRotation = Quaternion.Euler(defaultHoldRotation);
            // In the left hand the weapon turns 180 degrees about Y. A Katana also has its hold x
            // made positive, so -0.1 becomes 0.1.
            if (gameObject.transform.parent.name == "LeftHand_end") {
                gameObject.transform.Rotate(0f, 180f, 0f);
                if (gameObject.name == "Katana") {
                    gameObject.transform.localPosition = new Vector3(Mathf.Abs(defaultHoldPosition.x),
                        defaultHoldPosition.y, defaultHoldPosition.z);
                }
            }
            deactivated = false;
			currentOwner = gameObject.transform.root.gameObject;
		}

		sceneTimeFix = FindObjectOfType<SceneTimeFix>();
    }

	public virtual void Update() {
		if (damageCooldown > 0f) {
			damageCooldown -= Time.deltaTime;
		}
	}

    public virtual void OnCollisionEnter(Collision col) {
		// The cooldown also ticks here, so each collision takes off one extra frame time on top of
		// Update.
		if (damageCooldown > 0f) {
			damageCooldown -= Time.deltaTime;
		}
		if (!deactivated && damageCooldown <= 0f) {
			float dmg = this.damage;
            GameObject colOwner = col.gameObject.transform.root.gameObject;
            // When a custom battle is loaded with teamkill off, hits on a Unit of the wielder's
            // own type are dropped. Without custom battle data, this check is skipped.
            if (CustomBattleEditorRuntimeData.currentBattleData != null &&
                !CustomBattleEditorRuntimeData.currentBattleData.teamkillEnabled && colOwner.GetComponent<Unit>() != null)
            {
                Unit.UnitType ut = colOwner.GetComponent<Unit>().unitType;
                if (this.gameObject.transform.root != null && this.gameObject.transform.root.GetComponent<Unit>() != null &&
                    this.gameObject.transform.root.GetComponent<Unit>().unitType == ut)
                    return;
            }

            // Hits on the wielder itself, on its two previous owners and on a rider's own horse
            // are ignored.
            if (colOwner == transform.root.gameObject) {
				return;
			}
			if (lastOwner != null && colOwner == lastOwner) {
				return;
			}
			if (secondLastOwner != null && colOwner == secondLastOwner) {
				return;
			}
            if (transform.root.gameObject.GetComponent<Rider_AI>() != null && transform.root.GetComponent<Rider_AI>().horse != null && colOwner == transform.root.GetComponent<Rider_AI>().horse.gameObject) {
				return;
			}
			// A helper-collider hit only plays a wood sound, starts a 0.3 s cooldown and gives a
			// Tower half damage (20 for a damage of 40).
			if (col.transform.gameObject.layer == LayerMask.NameToLayer("Weapon_HelpCollider")) {
				damageCooldown = 0.3f;
				if (colOwner.GetComponent<Tower>() != null) {
					colOwner.GetComponent<Tower>().addDamage(dmg * 0.5f);
				}
				SoundEffectController.playSoundEffect(SoundEffectController.EffectType.Sword_Wood, col.contacts[0].point, 1f);
				return;
			}
			// Contact with another weapon only clangs, unless either side sets
			// ignoreOtherWeaponHit. Shields block without a sound. Both cases start the cooldown.
			if (col.gameObject.GetComponent<Weapon>() != null && !ignoreOtherWeaponHit && !col.gameObject.GetComponent<Weapon>().ignoreOtherWeaponHit) {
				damageCooldown = 0.3f;
				SoundEffectController.playSoundEffect(SoundEffectController.EffectType.Sword_Sword, col.contacts[0].point, 1f);
				return;
			}
			if (col.gameObject.GetComponent<Shield>() != null) {
				damageCooldown = 0.3f;
				return;
			}
			// Thrown weapons skip the attack-permission check below. A cutting throw removes the
			// hit body part and ragdolls the target whatever its health. A blunt throw ragdolls
			// the target only on a lethal hit, then applies the damage.
			if (isThrowing) {
				if (cutEnemy) {
					if (colOwner.GetComponent<HealthComponent>() != null) {
						colOwner.GetComponent<CharacterBodyParts>().destroyBodyPart(col.gameObject);
						colOwner.GetComponent<CharacterBodyParts>().createCompleteRagdoll();
						SoundEffectController.playSoundEffect(SoundEffectController.EffectType.Stab, col.contacts[0].point, 1f);
					}
				}
				else {
					if (colOwner.GetComponent<HealthComponent>() != null) {
						if (colOwner.GetComponent<HealthComponent>().Health - dmg <= 0f) {
							colOwner.GetComponent<CharacterBodyParts>().createCompleteRagdoll();
						}
						colOwner.GetComponent<HealthComponent>().addDamage(dmg);
						damageCooldown = 0.3f;
					}
				}
				return;
			}
			// A held weapon only counts hits while the owner's CharacterAnimationHelper, or else
			// its AI, reports AttackAllowed.
			if (currentOwner != null) {
				if (currentOwner.GetComponent<CharacterAnimationHelper>() != null) {
					if (!currentOwner.GetComponent<CharacterAnimationHelper>().AttackAllowed)
                    	return;
                }
                else if(currentOwner.GetComponent<AI>() != null) {
                    if (!currentOwner.GetComponent<AI>().AttackAllowed)
                        return;
				}
			}
			// Armor keeps 30% of the damage for cutting weapons and 75% for others, so 40 becomes
			// 12 or 30. The full-damage check further down depends on this reduction.
			if (col.gameObject.GetComponent<Armor>() != null) {
				if (cutEnemy) {
					dmg *= 0.3f;
				}
				else {
					dmg *= 0.75f;
				}
				SoundEffectController.playSoundEffect(SoundEffectController.EffectType.Shield_Arrow, col.contacts[0].point, 1f);
			}
			if (colOwner.GetComponent<CharacterMovementController>() != null) {
				// The result of addDamage is treated as whether the target died. A cut severs the
				// hit part only from a target that survives.
				bool dead = colOwner.GetComponent<HealthComponent>().addDamage(dmg);
				if (cutEnemy) {
					if (!dead) {
						if (colOwner.GetComponent<CharacterBodyParts>() != null) {
							colOwner.GetComponent<CharacterBodyParts>().destroyBodyPart(col.gameObject);
						}
					}
				}
				damageCooldown = 0.3f;
			}
			else {
				// For roots without a movement controller, towers take full damage, and castles
				// take 30% of it with a 0.5 s cooldown.
				if (colOwner.GetComponent<Tower>() != null) {
					colOwner.GetComponent<Tower>().addDamage(dmg);
				}
				if (colOwner.GetComponent<Castle>() != null) {
					colOwner.GetComponent<Castle>().addDamage(col.transform.gameObject, dmg * 0.3f);
					damageCooldown = 0.5f;
				}
				if (colOwner.GetComponent<CharacterBodyParts>() != null) {
					if (cutEnemy) {
						if (colOwner.GetComponent<Elephant_AI>()) {
							if (colOwner.GetComponent<HealthComponent>() != null) {
								if (colOwner.GetComponent<HealthComponent>().Health - dmg <= 0f) {
									colOwner.GetComponent<CharacterBodyParts>().destroyBodyPart(col.gameObject);
									colOwner.GetComponent<CharacterBodyParts>().createCompleteRagdoll();
								}
								colOwner.GetComponent<HealthComponent>().addDamage(dmg);
								damageCooldown = 0.3f;
							}
						}
						else {
							// Damage equal to the base value means no armor was hit. The cut then
							// severs the part, ragdolls the target and drops its weapon via
							// resetWeapon, all without touching health. Armored hits take the
							// health route instead.
							if (dmg == this.damage) {
								colOwner.GetComponent<CharacterBodyParts>().destroyBodyPart(col.gameObject);
								colOwner.GetComponent<CharacterBodyParts>().createCompleteRagdoll();
								if (colOwner.GetComponentInChildren<Weapon>() != null) {
									colOwner.GetComponentInChildren<Weapon>().resetWeapon();
								}
							}
							else {
								if (colOwner.GetComponent<HealthComponent>() != null) {
									if (colOwner.GetComponent<HealthComponent>().Health - dmg <= 0f) {
										colOwner.GetComponent<CharacterBodyParts>().destroyBodyPart(col.gameObject);
										colOwner.GetComponent<CharacterBodyParts>().createCompleteRagdoll();
									}
									colOwner.GetComponent<HealthComponent>().addDamage(dmg);
									damageCooldown = 0.3f;
								}
							}
						}
						SoundEffectController.playSoundEffect(SoundEffectController.EffectType.Stab, col.contacts[0].point, 0.5f);
					}
					else {
						if (createBloodSplash) {
							colOwner.GetComponent<CharacterBodyParts>().createBloodSplash(col.gameObject, col.gameObject.transform.InverseTransformPoint(col.contacts[0].point));
						}
					}
				}
			}
			// Blunt fallback for hits that no branch above put on cooldown; it damages any
			// HealthComponent. A character hit has already set the cooldown at this point, so it
			// is not damaged twice.
			if (!cutEnemy && damageCooldown <= 0f) {
				damageCooldown = 0.3f;
				if (colOwner.GetComponent<HealthComponent>() != null) {
					colOwner.GetComponent<HealthComponent>().addDamage(dmg);
				}
			}
		}
	}

	public virtual void throwWeapon() {
		isThrowing = true;
		// The thrown state lasts 2.5 s, after which resetWeapon drops the weapon. The name strings
		// given to Invoke must match the method names.
		Invoke("resetWeapon", 2.5f);
	}

	public virtual void resetWeapon() {
		deactivated = true;
		isThrowing = false;
		if (gameObject.GetComponent<Rigidbody>() != null) {
			gameObject.GetComponent<Rigidbody>().constraints = RigidbodyConstraints.None;
			gameObject.GetComponent<Rigidbody>().isKinematic = false;
			gameObject.GetComponent<Rigidbody>().useGravity = true;
		}
		if (gameObject.transform.parent != null) {
			gameObject.transform.SetParent(null);
		}
		lastOwner = null;
		secondLastOwner = null;
		// The weapon despawns after a random 50 to 60 s, unless this is a custom battle runtime
		// with Settings.noDespawn on. If no SceneTimeFix was found, the despawn is always
		// scheduled.
		if (sceneTimeFix == null || !sceneTimeFix.IsCustomBattleRuntime || !Settings.noDespawn) {
			Invoke("DestroyWeapon", Random.Range(50f, 60f));
		}
	}

	public virtual void pickedUpWeapon() {
		CancelInvoke("DestroyWeapon");
	}

	void DestroyWeapon() {
		Destroy(gameObject);
	}

	public virtual void addDamageCooldown(float time) {
		// This replaces the remaining cooldown rather than adding to it.
		damageCooldown = time;
	}
}
