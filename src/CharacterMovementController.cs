/*
 * Drives a player character each frame. It reads input to walk and turn through a
 * CharacterController, and it switches the main camera between a third-person offset and a view
 * mounted on the head bone. It also lets the player take over and steer a nearby ballista,
 * catapult or hwacha. Update is the central path: while a siege weapon is mounted it handles only
 * that weapon and returns early; otherwise it moves the character, handles aiming and attacks, and
 * offers pickups for the nearest loose weapon and for the shield found by the shieldUpdate
 * coroutine. Update starts throws and shots by setting Animator parameters, and the public
 * callbacks such as ThrowCurrentWeapon and OnShoot complete them. weaponBehaviour, currentWeapon
 * and selectedShield are the shared state: pickups, throws and drops rewrite them, and shootArrow
 * reads them to choose the projectile's orientation, speed, reload time and sound.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Serialization;
using UnityEngine.UI;
using Object = UnityEngine.Object;

/// <summary>
/// Only the Animator is required here; the CharacterController fetched in Start may be absent,
/// which is why the character's own Move call checks it for null.
/// </summary>
[RequireComponent(typeof(Animator))]
public class CharacterMovementController : MonoBehaviour {
    /// <summary>
    /// Decides how attacks and shots behave. Every value other than Melee shows the bow crosshair
    /// and the target line, and shootArrow picks the projectile rotation, reload time and sound
    /// from it.
    /// </summary>
    public enum WeaponBehaviour {
        Melee,
        Bow,
        Crossbow,
        Sling,
        HandCannon
    }

    /// <summary>
    /// Weapon used when empty-handed; its Weapon component is deactivated while a real weapon is
    /// held and reactivated after a throw or drop.
    /// </summary>
    public GameObject fistWeapon;
    /// <summary>
    /// Held weapon object, parented to the right hand by pickupWeapon; null while fighting with
    /// fists.
    /// </summary>
    public GameObject currentWeapon;
    /// <summary>
    /// Shield held in the left hand; it is reset and cleared when a bow, crossbow or hand cannon is
    /// picked up.
    /// </summary>
    public Shield selectedShield;

    public WeaponBehaviour weaponBehaviour;

    /// <summary>
    /// Third-person local rotation, restored when leaving first person and lerped back toward
    /// whenever the player is neither aiming nor defending.
    /// </summary>
    [HideInInspector]
    public Quaternion defaultCameraRotation;

    /// <summary>
    /// Third-person local position, captured in Start after the saved preferences are applied, so
    /// leaving first person returns to the saved spot.
    /// </summary>
    private Vector3 defaultCameraPosition;
    Animator an;
    CharacterController characterController;
    /// <summary>
    /// Walking speed in units per second; Start lowers it by 0.1 per Armor component in the
    /// children, e.g. 5 with three pieces gives 4.7.
    /// </summary>
    public float speed = 5f;
    /// <summary>
    /// Overwritten in Start with Settings.mouseSensitivity times 10, so the inspector value only
    /// matters until then.
    /// </summary>
    public float mouseSpeed = 50f;

    HUD hud;

    /// <summary>
    /// Written only by shieldUpdate, so it can trail the character's real position by a few frames.
    /// </summary>
    Shield nearbyShield;

    /// <summary>
    /// Distance in front of a catapult or hwacha where the target marker sits; it is clamped each
    /// frame to that weapon's minimum and maximum attack distance and is kept between separate
    /// uses.
    /// </summary>
    float currentAimDistance = 10f;

    bool ignoreMovement;

    /// <summary>
    /// While true, Update drives siegeWeapon only and skips walking, pickups and normal attacks.
    /// </summary>
    public bool useSiegeWeapon;

    /// <summary>
    /// Must be non-null whenever useSiegeWeapon is true, because the siege branch of Update reads
    /// it without a check.
    /// </summary>
    [HideInInspector]
    public GameObject siegeWeapon;

    /// <summary>
    /// Marker created on demand from Prefabs/TargetPoint for catapults and hwachas, and destroyed
    /// on dismount or on any frame without a mounted weapon.
    /// </summary>
    [HideInInspector]
    public GameObject targetPoint;

    /// <summary>
    /// Filled once, one second after Start, so siege weapons spawned later are never offered;
    /// destroyed ones turn null and are filtered out in Update.
    /// </summary>
    GameObject[] allSiegeWeapons;

    /// <summary>
    /// Toggled by changeViewKey; the camera parent, offset and near clip plane are switched with
    /// it.
    /// </summary>
    bool firstPersonMode;

    public bool isFirstPerson { get { return firstPersonMode; } }

    /// <summary>
    /// Only the catapult branch sets or clears this.
    /// </summary>
    [HideInInspector]
    public bool isMoving;

    /// <summary>
    /// Set by dropKey so that the next ThrowCurrentWeapon pushes the weapon along the character's
    /// facing instead of the camera's; cleared on an aimed attack and after every throw.
    /// </summary>
    bool quickThrowNextTime;

    /// <summary>
    /// Created on demand while a ranged weapon is held in third person, and destroyed otherwise.
    /// </summary>
    LineRenderer targetLine;

    /// <summary>
    /// PlayerPrefs.GetFloat returns 0 for keys never saved, so on a fresh install the camera sits
    /// at its parent's origin with no rotation.
    /// </summary>
    private void Start() {
        an = gameObject.GetComponent<Animator>();
        characterController = gameObject.GetComponent<CharacterController>();
        //Apply saved camera position and rotation
        Camera.main.transform.localPosition = new Vector3(
            PlayerPrefs.GetFloat("cameraPosX"),
            PlayerPrefs.GetFloat("cameraPosY"),
            PlayerPrefs.GetFloat("cameraPosZ"));
        Camera.main.transform.localRotation = Quaternion.Euler(new Vector3(
            PlayerPrefs.GetFloat("cameraRotX"),
            PlayerPrefs.GetFloat("cameraRotY"),
            PlayerPrefs.GetFloat("cameraRotZ")
            ));
        //Get default camera rotation
        defaultCameraRotation = Camera.main.transform.localRotation;
        // Taken after the saved values are applied, so these defaults are what the view toggle
        // restores.
        defaultCameraPosition = Camera.main.transform.localPosition;

        //Set HUD
        hud = GameObject.Find("HUD").GetComponent<HUD>();

        // Runs for as long as this component runs and keeps nearbyShield up to date.
        StartCoroutine(shieldUpdate());
        // Delayed by one second so that siege weapons created at scene start exist before the
        // search; until then allSiegeWeapons is null and Update offers none.
        Invoke("getAllSiegeWeapons", 1f);
        // Each Armor component in the children costs 0.1 speed.
        speed -= 0.1f*gameObject.GetComponentsInChildren<Armor>().Length;

        mouseSpeed = Settings.mouseSensitivity*10f;
    }

    /// <summary>
    /// Collects ballistas, catapults and hwachas into one GameObject array; the order does not
    /// matter because Update sorts by distance.
    /// </summary>
    private void getAllSiegeWeapons() {
        Ballista_AI[] ballistas = FindObjectsOfType<Ballista_AI>();
        Catapult_AI[] catapults = FindObjectsOfType<Catapult_AI>();
        Hwacha_AI[] hwachas = FindObjectsOfType<Hwacha_AI>();
        List<GameObject> siegeWeapons = new List<GameObject>();
        ballistas.ToList().ForEach(n => { siegeWeapons.Add(n.gameObject); });
        catapults.ToList().ForEach(n => { siegeWeapons.Add(n.gameObject); });
        hwachas.ToList().ForEach(n => { siegeWeapons.Add(n.gameObject); });
        allSiegeWeapons = siegeWeapons.ToArray();
    }

    private void Update() {
        if (Input.GetKeyDown(Controls.changeViewKey)) {
            firstPersonMode = !firstPersonMode;
            if (firstPersonMode) {
                // The camera follows the head_end bone, so the offset and the 270 degree yaw below
                // are in that bone's local space.
                Camera.main.transform.SetParent(transform.GetComponent<CharacterArmorBones>().head_end.transform);
                Camera.main.transform.localPosition = new Vector3(-0.00184f, -0.00236f, 0f);
                Camera.main.transform.localRotation = Quaternion.Euler(0, 270f, 0);
                // SetParent keeps the world transform and so adjusts the local scale; resetting it
                // to 1 keeps the new parent's scale from distorting the camera.
                Camera.main.transform.localScale = new Vector3(1f, 1f, 1f);
                // The near plane is slightly closer in first person than the 0.3 used in third
                // person.
                Camera.main.nearClipPlane = 0.25f;
            } else {
                // Reparenting to the character restores the defaults captured in Start; scale is
                // reset here for the same reason as in first person.
                Camera.main.transform.SetParent(gameObject.transform);
                Camera.main.transform.localPosition = defaultCameraPosition;
                Camera.main.transform.localRotation = defaultCameraRotation;
                Camera.main.transform.localScale = new Vector3(1f, 1f, 1f);
                Camera.main.nearClipPlane = 0.3f;
            }
            hud.cameraViewChanged(firstPersonMode);
        }

        if (useSiegeWeapon) {
            // Components are tested in the order ballista, catapult, hwacha, and only the first
            // match is steered.
            if (siegeWeapon.GetComponent<Ballista_AI>() != null) {
                // A and D turn only the ballistaMechanics child around its local Z at 20 degrees
                // per second; the ballista itself does not move.
                if (Input.GetKey(KeyCode.D)) {
                    siegeWeapon.GetComponent<Ballista_AI>()
                        .ballistaMechanics.transform.Rotate(0, 0, 20f*Time.deltaTime);
                }
                if (Input.GetKey(KeyCode.A)) {
                    siegeWeapon.GetComponent<Ballista_AI>()
                        .ballistaMechanics.transform.Rotate(0, 0, -20f*Time.deltaTime);
                }

                // The reload display gets the remaining shootTimer and reloadSpeed as its total.
                if (siegeWeapon.GetComponent<Ballista_AI>().shootTimer > 0f) {
                    hud.showReloadInfo(siegeWeapon.GetComponent<Ballista_AI>().shootTimer,
                        siegeWeapon.GetComponent<Ballista_AI>().reloadSpeed);
                } else {
                    hud.hideReloadInfo();
                }
            } else if (siegeWeapon.GetComponent<Catapult_AI>() != null) {
                if (targetPoint == null) {
                    targetPoint = Instantiate(Resources.Load<GameObject>("Prefabs/TargetPoint"));
                }
                // The marker is placed before the clamp and the range keys below, so it uses last
                // frame's value and can sit up to one step past a limit; e.g. at attackDistance
                // 40, holding increase at 60 fps places it at 40.25 for one frame.
                targetPoint.transform.position = siegeWeapon.transform.position +
                                                 siegeWeapon.transform.forward*currentAimDistance;

                if (currentAimDistance < siegeWeapon.GetComponent<Catapult_AI>().minAttackDistance) {
                    currentAimDistance = siegeWeapon.GetComponent<Catapult_AI>().minAttackDistance;
                }
                if (currentAimDistance > siegeWeapon.GetComponent<Catapult_AI>().attackDistance) {
                    currentAimDistance = siegeWeapon.GetComponent<Catapult_AI>().attackDistance;
                }

                // The range changes at 15 units per second while a key is held.
                if (Input.GetKey(Controls.increaseRangeKey)) {
                    currentAimDistance += Time.deltaTime*15f;
                }
                if (Input.GetKey(Controls.decreaseRangeKey)) {
                    currentAimDistance -= Time.deltaTime*15f;
                }

                // The catapult body turns around Y at 20 degrees per second.
                if (Input.GetKey(KeyCode.D)) {
                    siegeWeapon.transform.Rotate(0, 20f*Time.deltaTime, 0);
                }
                if (Input.GetKey(KeyCode.A)) {
                    siegeWeapon.transform.Rotate(0, -20f*Time.deltaTime, 0);
                }

                // W and S move the catapult through its own CharacterController at its
                // movementSpeed; no downward step is added here, unlike the character's movement.
                if (Input.GetKey(KeyCode.W)) {
                    isMoving = true;
                    siegeWeapon.GetComponent<CharacterController>()
                        .Move(siegeWeapon.transform.forward*Time.deltaTime*
                              siegeWeapon.GetComponent<Catapult_AI>().movementSpeed);
                }
                if (Input.GetKey(KeyCode.S)) {
                    isMoving = true;
                    siegeWeapon.GetComponent<CharacterController>()
                        .Move(-siegeWeapon.transform.forward*Time.deltaTime*
                              siegeWeapon.GetComponent<Catapult_AI>().movementSpeed);
                }
                if (!Input.GetKey(KeyCode.W) && !Input.GetKey(KeyCode.S)) {
                    isMoving = false;
                }

                // For catapults the reload display uses lastShootTimer as the total.
                if (siegeWeapon.GetComponent<Catapult_AI>().shootTimer > 0f) {
                    hud.showReloadInfo(siegeWeapon.GetComponent<Catapult_AI>().shootTimer,
                        siegeWeapon.GetComponent<Catapult_AI>().lastShootTimer);
                } else {
                    hud.hideReloadInfo();
                }
            } else if (siegeWeapon.GetComponent<Hwacha_AI>() != null) {
                if (targetPoint == null) {
                    targetPoint = Instantiate(Resources.Load<GameObject>("Prefabs/TargetPoint"));
                    // The hwacha marker is five times wider in X and Z than the catapult's.
                    targetPoint.transform.localScale = new Vector3(targetPoint.transform.localScale.x*5f,
                        targetPoint.transform.localScale.y, targetPoint.transform.localScale.z*5f);
                }
                targetPoint.transform.position = siegeWeapon.transform.position +
                                                 siegeWeapon.transform.forward*currentAimDistance;

                // Same clamp as for the catapult; hwachas can be turned but not driven.
                if (currentAimDistance < siegeWeapon.GetComponent<Hwacha_AI>().minAttackDistance) {
                    currentAimDistance = siegeWeapon.GetComponent<Hwacha_AI>().minAttackDistance;
                }
                if (currentAimDistance > siegeWeapon.GetComponent<Hwacha_AI>().attackDistance) {
                    currentAimDistance = siegeWeapon.GetComponent<Hwacha_AI>().attackDistance;
                }

                if (Input.GetKey(Controls.increaseRangeKey)) {
                    currentAimDistance += Time.deltaTime*15f;
                }
                if (Input.GetKey(Controls.decreaseRangeKey)) {
                    currentAimDistance -= Time.deltaTime*15f;
                }

                if (Input.GetKey(KeyCode.D)) {
                    siegeWeapon.transform.Rotate(0, 20f*Time.deltaTime, 0);
                }
                if (Input.GetKey(KeyCode.A)) {
                    siegeWeapon.transform.Rotate(0, -20f*Time.deltaTime, 0);
                }

                if (siegeWeapon.GetComponent<Hwacha_AI>().shootTimer > 0f) {
                    hud.showReloadInfo(siegeWeapon.GetComponent<Hwacha_AI>().shootTimer,
                        siegeWeapon.GetComponent<Hwacha_AI>().lastShootTimer);
                } else {
                    hud.hideReloadInfo();
                }
            }

            // IsPointerOverGameObject blocks firing when the click lands on UI.
            if (Input.GetKeyDown(Controls.attackKey) && !EventSystem.current.IsPointerOverGameObject()) {
                if (siegeWeapon.GetComponent<Ballista_AI>() != null) {
                    // The ballista fires only once its timer has run out; reload is then scheduled
                    // after half of the shootTimer value that is read right after shoot.
                    if (siegeWeapon.GetComponent<Ballista_AI>().shootTimer <= 0f) {
                        siegeWeapon.GetComponent<Ballista_AI>().shoot(new[] {true});
                        siegeWeapon.GetComponent<Ballista_AI>()
                            .Invoke("reload", siegeWeapon.GetComponent<Ballista_AI>().shootTimer*0.5f);
                    }
                } else if (siegeWeapon.GetComponent<Catapult_AI>() != null) {
                    // Catapults and hwachas are called on every press, with no timer check here.
                    siegeWeapon.GetComponent<Catapult_AI>().shootFromPlayer();
                } else if (siegeWeapon.GetComponent<Hwacha_AI>() != null) {
                    siegeWeapon.GetComponent<Hwacha_AI>().shootFromPlayer();
                }
            }

            // While mounted, the HUD shows the weapon name with underscores turned into spaces.
            hud.showSiegeInfo(false, siegeWeapon.name.Replace("_", " "));
            // Dismounting destroys the marker and clears controlUnit, so the nearest-weapon check
            // sees the weapon as free again.
            if (Input.GetKeyDown(Controls.siegeWeaponKey)) {
                if (targetPoint != null) {
                    Destroy(targetPoint);
                }

                useSiegeWeapon = false;
                if (siegeWeapon.GetComponent<Ballista_AI>() != null) {
                    siegeWeapon.GetComponent<Ballista_AI>().controlUnit = null;
                }
                if (siegeWeapon.GetComponent<Catapult_AI>() != null) {
                    siegeWeapon.GetComponent<Catapult_AI>().controlUnit = null;
                }
                if (siegeWeapon.GetComponent<Hwacha_AI>() != null) {
                    siegeWeapon.GetComponent<Hwacha_AI>().controlUnit = null;
                }
                siegeWeapon = null;

                hud.hideSiegeInfo();
                hud.hideReloadInfo();
            }
            // Returning here skips walking, turning, pickups and the ground attack, so the
            // character stands still while mounted.
            return;
        }

        // Clears any marker left over once no siege weapon is mounted.
        if (targetPoint != null) {
            Destroy(targetPoint);
        }

        if (allSiegeWeapons != null && allSiegeWeapons.Length > 0) {
            // Sorts every siege weapon still standing by distance each frame and takes the nearest.
            // Only that one is offered, even if it is taken and a free one is also in range.
            GameObject closest = allSiegeWeapons.Where(n => n != null).OrderBy(n => Vector3.Distance(gameObject.transform.position, n.transform.position)).FirstOrDefault();
            if (closest != null) {
                // A controlUnit on any of the three types marks the weapon as taken by someone
                // else.
                bool alreadyUsed = false;
                if (closest.GetComponent<Ballista_AI>() != null) {
                    if (closest.GetComponent<Ballista_AI>().controlUnit != null) {
                        alreadyUsed = true;
                    }
                } else if (closest.GetComponent<Catapult_AI>() != null) {
                    if (closest.GetComponent<Catapult_AI>().controlUnit != null) {
                        alreadyUsed = true;
                    }
                } else if (closest.GetComponent<Hwacha_AI>() != null) {
                    if (closest.GetComponent<Hwacha_AI>().controlUnit != null) {
                        alreadyUsed = true;
                    }
                }
                // The weapon is offered only within 5 units and only when it is free.
                if (Vector3.Distance(closest.transform.position, gameObject.transform.position) < 5f && !alreadyUsed) {
                    String itemName = closest.name;
                    // Strips the "(Clone)" suffix, so "Catapult(Clone)" is shown as "Catapult".
                    if (itemName.IndexOf("(Clone)") != -1) {
                        itemName = closest.name.Remove(closest.name.IndexOf("(Clone)"));
                    }
                    hud.showSiegeInfo(true, itemName);
                    if (Input.GetKeyDown(Controls.siegeWeaponKey)) {

                        // Mounting records this Unit as controlUnit and sets deactivated on the
                        // weapon.
                        siegeWeapon = closest;
                        useSiegeWeapon = true;
                        if (siegeWeapon.GetComponent<Ballista_AI>() != null) {
                            siegeWeapon.GetComponent<Ballista_AI>().controlUnit =
                                gameObject.GetComponent<Unit>();
                            siegeWeapon.GetComponent<Ballista_AI>().deactivated = true;
                        }
                        if (siegeWeapon.GetComponent<Catapult_AI>() != null) {
                            siegeWeapon.GetComponent<Catapult_AI>().controlUnit =
                                gameObject.GetComponent<Unit>();
                            siegeWeapon.GetComponent<Catapult_AI>().deactivated = true;
                        }
                        if (siegeWeapon.GetComponent<Hwacha_AI>() != null) {
                            siegeWeapon.GetComponent<Hwacha_AI>().controlUnit =
                                gameObject.GetComponent<Unit>();
                            siegeWeapon.GetComponent<Hwacha_AI>().deactivated = true;
                        }
                        //Switch to normal animation
                        an.SetBool("IsWalking", false);
                        hud.hideSiegeInfo();
                        // Returning means the key press that mounts also skips this frame's
                        // walking and attacks.
                        return;
                    }
                } else {
                    // Hidden when the nearest weapon is out of range or already taken.
                    hud.hideSiegeInfo();
                }
            }
        }

        // Vertical input moves along local -X and Horizontal along local Z, so the character's
        // forward is its local -X; e.g. full forward at speed 5 and 60 fps gives (-0.083, 0, 0)
        // before TransformDirection.
        Vector3 movement = new Vector3(-Input.GetAxis("Vertical")*Time.deltaTime*speed, 0,
            Input.GetAxis("Horizontal")*Time.deltaTime*speed);
        movement = gameObject.transform.TransformDirection(movement);
        // A fixed downward step of 9.81 units per second is added every frame; it does not build
        // up over time.
        movement.y -= Time.deltaTime*9.81f;

        if (characterController != null) {
            characterController.Move(movement);
        }

        // The same horizontal mouse value turns either the camera while aiming or the body
        // otherwise.
        float rotationHorizontal = Input.GetAxis("Mouse X")*Time.deltaTime*mouseSpeed;
        // While aiming in third person only the camera rotates freely; the body does not turn.
        if (Input.GetKey(Controls.aimKey)) {
            if (!firstPersonMode) {
                Camera.main.transform.Rotate(new Vector3(
                    -Input.GetAxis("Mouse Y")*Time.deltaTime*mouseSpeed,
                    rotationHorizontal, 0));
            }
            // Camera yaw picks the melee attack: above 300 gives 2, below 240 gives 3, otherwise
            // 1; e.g. 270 gives 1, 310 gives 2 and 200 gives 3. Ranged weapons always use 1.
            if (Input.GetKeyDown(Controls.attackKey)) {
                int attackIndex = 1;
                if (Camera.main.transform.localRotation.eulerAngles.y > 300f) {
                    attackIndex = 2;
                } else if (Camera.main.transform.localRotation.eulerAngles.y < 240f) {
                    attackIndex = 3;
                }

                // Clears any pending quick throw, so the throw started here follows the camera in
                // ThrowCurrentWeapon.
                quickThrowNextTime = false;
                if (weaponBehaviour == WeaponBehaviour.Melee) {
                    an.SetInteger("IsThrowingWeapon", attackIndex);
                } else {
                    an.SetInteger("IsThrowingWeapon", 1);
                }
            }
        } else {
            //Must not defend
            if (!Input.GetKey(Controls.defendKey)) {
                // The nearest-weapon search below can show this again in the same frame.
                hud.hidePickupInfo();

                if (!firstPersonMode) {
                    // Eases the camera back toward its default rotation by a factor of deltaTime
                    // times 5 each frame.
                    Camera.main.transform.localRotation = Quaternion.Lerp(
                        Camera.main.transform.localRotation,
                        defaultCameraRotation, Time.deltaTime*5f);
                }

                // Turning speed is full only while the character moves across the ground;
                // otherwise the mouse turns at half rate.
                if ((movement.x != 0) || (movement.z != 0)) {
                    gameObject.transform.Rotate(new Vector3(0,
                        rotationHorizontal,
                        0));
                } else {
                    gameObject.transform.Rotate(new Vector3(0,
                        rotationHorizontal*0.5f,
                        0));
                }

                // While defending, neither this attack nor body turning runs.
                if (Input.GetKeyDown(Controls.attackKey) && !EventSystem.current.IsPointerOverGameObject()) {
                    gameObject.GetComponent<CharacterAnimationHelper>().attack();
                }
            }
        }

        //find nearest Weapon
        Weapon closestWeapon = null;

        // Checks every Weapon each frame; only deactivated ones within 3.5 units count as loose,
        // and the closest wins, with the first one found kept on a tie.
        foreach (var weapon in FindObjectsOfType<Weapon>()) {
            if (weapon.deactivated &&
                Vector3.Distance(gameObject.transform.position, weapon.transform.position) < 3.5f) {
                if (closestWeapon == null) {
                    closestWeapon = weapon;
                } else {
                    if (Vector3.Distance(gameObject.transform.position, closestWeapon.transform.position) >
                        Vector3.Distance(gameObject.transform.position, weapon.transform.position)) {
                        closestWeapon = weapon;
                    }
                }
            }
        }

        if (closestWeapon != null) {
            hud.showPickupInfo(closestWeapon);
            if (Input.GetKeyDown(Controls.pickupWeaponKey)) {
                pickupWeapon(closestWeapon);
                hud.hidePickupInfo();
            }
        } else {
            hud.hidePickupInfo();
        }

        if (nearbyShield != null) {
            // Shields are offered only in Melee, so a ranged weapon ignores shields nearby.
            if (weaponBehaviour == WeaponBehaviour.Melee) {
                hud.showPickupShieldInfo(nearbyShield);
                if (Input.GetKeyDown(Controls.pickupShieldKey)) {
                    pickupShield(nearbyShield);
                    hud.hidePickupShieldInfo();
                }
            }
        } else {
            hud.hidePickupShieldInfo();
        }

        // Marks the next throw as a quick throw and starts the throwing animation with index 1.
        if (Input.GetKeyDown(Controls.dropKey)) {
            quickThrowNextTime = true;
            an.SetInteger("IsThrowingWeapon", 1);
        }

        //Controlline for selecting crosshair
        if (weaponBehaviour != WeaponBehaviour.Melee && !isFirstPerson) {
            if (targetLine == null) {
                targetLine = new GameObject("TargetLine").AddComponent<LineRenderer>();
                targetLine.useWorldSpace = true;
                targetLine.transform.localScale = new Vector3(1f, 1f, 1f);
                targetLine.startWidth = 0.1f;
                targetLine.endWidth = 0.1f;
                targetLine.sharedMaterial =
                    Resources.Load<Material>("Materials/TargetLine_Material");
            }
            targetLine.transform.position =
                gameObject.GetComponent<CharacterAnimationHelper>()
                    .headBone.transform.TransformPoint(Vector3.zero) + new Vector3(0.2f, 0, 0);
            // The line runs 20 units from the head along the head bone's -right axis, the same
            // direction shootArrow uses for third-person shots.
            Vector3 headPosition = gameObject.GetComponent<CharacterAnimationHelper>().headBone.transform.position;
            targetLine.SetPositions(new[] {
                headPosition,
                headPosition - gameObject.GetComponent<CharacterAnimationHelper>().headBone.right*20f
            });
        } else {
            // Destroyed in Melee or first person, and created again when needed.
            if (targetLine != null) {
                Destroy(targetLine.gameObject);
            }
        }

        if ((movement.x != 0) || (movement.z != 0)) {
            //Walk
            an.SetBool("IsWalking", true);
        } else {
            //Run/Idle
            an.SetBool("IsWalking", false);
        }

        // Below -100 on Y the character's ragdoll is created; the check repeats every frame while
        // it stays below.
        if (gameObject.transform.position.y < -100f) {
            gameObject.GetComponent<CharacterBodyParts>().createCompleteRagdoll();
        }

        //Set hud stuff
        if (weaponBehaviour == WeaponBehaviour.Melee) {
            hud.hideBowCrosshair();
        } else {
            hud.showBowCrosshair();
        }
    }

    /// <summary>
    /// Coroutine that finds the nearest free shield within 2.5 units. A shield counts as free only
    /// when it has no parent. It yields once after the search and once per shield checked, so a
    /// scan spreads over several frames and nearbyShield can lag behind by that many frames. A
    /// shield destroyed mid-scan is skipped by the null check.
    /// </summary>
    IEnumerator shieldUpdate() {
        while (true) {
            // This local hides the selectedShield field, so a scan never changes the shield that
            // is held.
            Shield selectedShield = null;

            Shield[] shields = FindObjectsOfType<Shield>();
            yield return null;

            foreach (var shield in shields) {
                if (shield != null && shield.transform.parent == null &&
                    Vector3.Distance(gameObject.transform.position, shield.transform.position) < 2.5f) {
                    if (selectedShield == null) {
                        selectedShield = shield;
                    } else {
                        if (Vector3.Distance(gameObject.transform.position, selectedShield.transform.position)
                            > Vector3.Distance(gameObject.transform.position, shield.transform.position)) {
                            selectedShield = shield;
                        }
                    }
                }
                yield return null;
            }
            // Assigned only when a scan ends, so Update keeps seeing the previous result while a
            // scan runs.
            nearbyShield = selectedShield;
            yield return null;
        }
    }

    //Used by animation to throw the weapon
    public void ThrowCurrentWeapon() {
        //Set an back to 0
        an.SetInteger("IsThrowingWeapon", 0);
        // Nothing is thrown when empty-handed, but the animation parameter is still reset and the
        // quick-throw flag cleared.
        if (currentWeapon != null) {
            // lastOwner is recorded before unparenting, while the weapon still belongs to this
            // character.
            currentWeapon.GetComponent<Weapon>().lastOwner = gameObject;
            currentWeapon.transform.SetParent(null);
            // Stops the thrown weapon from hitting the collider on the right hand's parent; any
            // exception in this lookup is swallowed and the throw goes on without it.
            try {
                Collider[] col = currentWeapon.GetComponentsInChildren<Collider>();
                foreach (var c in col) {
                    Physics.IgnoreCollision(c,
                        gameObject.GetComponent<CharacterBodyParts>()
                            .rightHand.transform.parent.GetComponent<Collider>());
                }
            } catch (Exception e) {
            }
            // The Rigidbody becomes fully dynamic again after being held in place by constraints.
            currentWeapon.GetComponent<Rigidbody>().useGravity = true;
            currentWeapon.GetComponent<Rigidbody>().isKinematic = false;
            currentWeapon.GetComponent<Rigidbody>().constraints = RigidbodyConstraints.None;
            // A force of 1000 is applied along the camera's forward for an aimed throw, or along
            // the character's -right (its walking forward) for a quick throw.
            if (!quickThrowNextTime) {
                currentWeapon.GetComponent<Rigidbody>().AddForce(Camera.main.transform.forward*1000f);
            } else {
                currentWeapon.GetComponent<Rigidbody>().AddForce(-gameObject.transform.right*1000f);
            }

            currentWeapon.GetComponent<Weapon>().throwWeapon();

            currentWeapon = null;
            // weaponBehaviour becomes Melee at once, but the fist weapon is reactivated only after
            // 0.3 seconds.
            Invoke("modifyFistWeapon", 0.3f);
            weaponBehaviour = WeaponBehaviour.Melee;
        }
        quickThrowNextTime = false;
    }

    /// <summary>
    /// Tells the animation helper that no weapon is held and turns the fist back on.
    /// </summary>
    private void modifyFistWeapon() {
        gameObject.GetComponent<CharacterAnimationHelper>().WeaponChanged(null);
        fistWeapon.GetComponent<Weapon>().deactivated = false;
    }

    //Used by animation to set wapons null
    public void DropCurrentWeapon() {
        //Set an back to 0
        an.SetInteger("IsThrowingWeapon", 0);
        // Unlike a throw, a drop resets the weapon in place and reactivates the fist immediately.
        if (currentWeapon != null) {
            currentWeapon.GetComponent<Weapon>().resetWeapon();
            currentWeapon = null;
            gameObject.GetComponent<CharacterAnimationHelper>().WeaponChanged(null);
            fistWeapon.GetComponent<Weapon>().deactivated = false;
            weaponBehaviour = WeaponBehaviour.Melee;
        }
    }

    //Used by animation to set false
    public void AttackFinished() {
        // Resets the attack parameter to 0.
        an.SetInteger("IsAttacking", 0);
    }

    /// <summary>
    /// Any weapon already held is unparented and reset first, so at most one weapon stays in the
    /// hand.
    /// </summary>
    public void pickupWeapon(Weapon weapon) {
        //Already have weapon
        if (currentWeapon != null) {
            currentWeapon.transform.SetParent(null);
            currentWeapon.GetComponent<Weapon>().resetWeapon();
        }

        currentWeapon = weapon.gameObject;
        // The weapon stays non-kinematic with gravity off and all position and rotation frozen,
        // which keeps it at its hold pose in the hand; shields instead are made kinematic.
        weapon.GetComponent<Rigidbody>().useGravity = false;
        weapon.GetComponent<Rigidbody>().isKinematic = false;
        weapon.GetComponent<Rigidbody>().constraints = RigidbodyConstraints.FreezeRotation |
                                                       RigidbodyConstraints.FreezePosition;
        weapon.transform.SetParent(gameObject.GetComponent<CharacterBodyParts>().rightHand.transform);
        weapon.transform.localPosition = weapon.defaultHoldPosition;
        weapon.transform.localRotation = Quaternion.Euler(weapon.defaultHoldRotation);
        weapon.deactivated = false;
        weapon.currentOwner = gameObject;
        weapon.pickedUpWeapon();
        gameObject.GetComponent<CharacterAnimationHelper>().WeaponChanged(weapon);
        //Set fist to deactivated
        fistWeapon.GetComponent<Weapon>().deactivated = true;

        //Check the type of weapon
        Type type = weapon.GetType();
        // Only an object whose exact type is DistanceWeapon is treated as ranged; every other
        // weapon sets Melee.
        if (type == typeof(DistanceWeapon)) {
            DistanceWeapon dWeapon = (DistanceWeapon) weapon;
            // Bow, crossbow and hand cannon each drop the held shield, since shields are only used
            // in Melee.
            if (dWeapon.type == WeaponType.Bow) {
                weaponBehaviour = WeaponBehaviour.Bow;
                if (selectedShield != null) {
                    selectedShield.resetShield();
                    selectedShield = null;
                }
            } else if (dWeapon.type == WeaponType.Crossbow) {
                weaponBehaviour = WeaponBehaviour.Crossbow;
                if (selectedShield != null) {
                    selectedShield.resetShield();
                    selectedShield = null;
                }
            } else if (dWeapon.type == WeaponType.HandCannon) {
                weaponBehaviour = WeaponBehaviour.HandCannon;
                if (selectedShield != null) {
                    selectedShield.resetShield();
                    selectedShield = null;
                }
            }
        } else {
            weaponBehaviour = WeaponBehaviour.Melee;
        }
    }

    /// <summary>
    /// Any shield already among the children is reset first, then the new one is parented to the
    /// first child of the left hand bone.
    /// </summary>
    public void pickupShield(Shield shield) {
        if (gameObject.GetComponentInChildren<Shield>() != null) {
            gameObject.GetComponentInChildren<Shield>().resetShield();
        }
        shield.transform.SetParent(gameObject.GetComponent<CharacterAnimationHelper>()
            .leftHandBone.transform.GetChild(0));
        shield.transform.localPosition = shield.defaultHoldPosition;
        shield.transform.localRotation = Quaternion.Euler(shield.defaultHoldRotation);
        shield.GetComponent<Rigidbody>().constraints = RigidbodyConstraints.FreezeRotation |
                                                       RigidbodyConstraints.FreezePosition;
        shield.GetComponent<Rigidbody>().useGravity = false;
        // Unlike a held weapon, the shield is made kinematic as well as frozen.
        shield.GetComponent<Rigidbody>().isKinematic = true;
        shield.pickedUpShield();
        // Recording the shield here lets pickupWeapon reset it when a ranged weapon is taken.
        selectedShield = shield;
    }

    //Animation event to attack with crossbows
    public void CrossbowShoot() {
        if (weaponBehaviour == WeaponBehaviour.Crossbow) {
            shootArrow(50f);
        }
    }

    /// <summary>
    /// Projectile speed depends on the behaviour: bow 50, sling 100 and hand cannon 200 units per
    /// second.
    /// </summary>
    public void OnShoot() {
        if (weaponBehaviour == WeaponBehaviour.Bow) {
            shootArrow(50f);
        }
        if (weaponBehaviour == WeaponBehaviour.Sling) {
            shootArrow(100f);
        }
        if (weaponBehaviour == WeaponBehaviour.HandCannon) {
            shootArrow(200f);
        }
    }

    /// <summary>
    /// Expects currentWeapon to carry a DistanceWeapon with bulletPrefab and bulletSpawnPosition
    /// set.
    /// </summary>
    private void shootArrow(float power) {
        DistanceWeapon weap = currentWeapon.GetComponent<DistanceWeapon>();
        // This local hides the targetPoint field; it is a point 30 units along the character's
        // right, used only to turn the projectile.
        Vector3 targetPoint = gameObject.transform.position + (gameObject.transform.right*30f);
        GameObject projectile = Instantiate(weap.bulletPrefab);
        // Collisions with every collider of the shooter and with its CharacterController are
        // ignored, so the projectile cannot hit the shooter.
        Collider[] cols = gameObject.GetComponentsInChildren<Collider>();
        for (int i = 0; i < cols.Length; i++) {
            Physics.IgnoreCollision(projectile.GetComponent<Collider>(), cols[i]);
        }
        Physics.IgnoreCollision(projectile.GetComponent<Collider>(),
            gameObject.GetComponent<CharacterController>());
        projectile.layer = LayerMask.NameToLayer("Projectile_Collider");
        projectile.transform.position = weap.bulletSpawnPosition.transform.TransformPoint(Vector3.zero);
        // Looking at a point at the character's own height keeps the projectile level before the
        // rotations below.
        projectile.transform.LookAt(new Vector3(targetPoint.x, gameObject.transform.position.y, targetPoint.z));
        if (weaponBehaviour == WeaponBehaviour.Crossbow) {
            projectile.transform.Rotate(new Vector3(-90f, 0f, 0f));
        } else if (weaponBehaviour == WeaponBehaviour.Bow) {
            projectile.transform.Rotate(new Vector3(-90f, 90f, 0f));
            // For the Bow behaviour, damage is tripled unless the weapon's name contains "Sling".
            if (!currentWeapon.name.Contains("Sling")) {
                projectile.GetComponent<Projectile>().damage *= 3f;
            }
        }
        // Speed equals power in either view; only the direction changes: camera forward in first
        // person, otherwise the head bone's -right, the same direction as the target line.
        if (firstPersonMode) {
            projectile.GetComponent<Rigidbody>().velocity =
                Camera.main.transform.forward.normalized*power;
        } else {
            projectile.GetComponent<Rigidbody>().velocity =
                (-gameObject.GetComponent<CharacterAnimationHelper>()
                    .headBone.transform.right).normalized*power;
        }

        //Redo his animation
        an.SetBool("IsReloading", true);
        // Sets the HUD reload animation length: 2.08 seconds for bow, crossbow and sling, about
        // 6.93 for the hand cannon; Melee shows none, and any value outside the enum throws.
        switch (weaponBehaviour)
        {
            case WeaponBehaviour.Melee:
                break;
            case WeaponBehaviour.Bow:
                hud.autoLerpReload(2.08f);
                break;
            case WeaponBehaviour.Crossbow:
                hud.autoLerpReload(2.08f);
                break;
            case WeaponBehaviour.Sling:
                hud.autoLerpReload(2.08f);
                break;
            case WeaponBehaviour.HandCannon:
                hud.autoLerpReload(6.9263997f);
                break;
            default:
                throw new ArgumentOutOfRangeException();
        }

        //Play shot sound
        if (weaponBehaviour == WeaponBehaviour.Crossbow) {
            SoundEffectController.playSoundEffect(SoundEffectController.EffectType.Crossbow,
                gameObject.transform.position, 1f);
        } else if (weaponBehaviour == WeaponBehaviour.HandCannon) {
            SoundEffectController.playSoundEffect(SoundEffectController.EffectType.HandCannon_Shot,
                gameObject.transform.position, 1f);
        } else {
            SoundEffectController.playSoundEffect(SoundEffectController.EffectType.Bow,
                gameObject.transform.position, 1f);
        }
    }

    /// <summary>
    /// Clears both the shooting and reloading flags so the next shot can start.
    /// </summary>
    public void OnReloadingFinished() {
        an.SetBool("IsShooting", false);
        an.SetBool("IsReloading", false);
    }
}
