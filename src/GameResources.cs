using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Builds the resources the code loads by path, in their plainest form: blank placeholders with
/// the components and settings the game reads. The host hands Build to the engine, which makes
/// every GameObject created while it runs a prefab.
/// </summary>
public static class GameResources {

    public static Dictionary<string, Object> Build() {
        GameObject blood = new GameObject("BloodSplash");
        Material targetLine = new Material();
        targetLine.name = "TargetLine_Material";
        Dictionary<string, Object> resources = new Dictionary<string, Object>();
        resources["CustomAssets/EnemyDatabase"] = enemyDatabase(blood);
        resources["CustomAssets/ArmorDatabase"] = armorDatabase();
        resources["Prefabs/Character"] = player(blood);
        resources["Prefabs/TargetPoint"] = targetPoint();
        resources["Materials/TargetLine_Material"] = targetLine;
        return resources;
    }

    /// <summary>
    /// Blue and red melee units in pairs, "Ally…" and "Enemy…", as fair teams expect.
    /// </summary>
    static EnemyDatabase enemyDatabase(GameObject blood) {
        string[] kinds = {"Swordsman", "Spearman", "Clubman"};
        string[] weapons = {"Sword", "Spear", "Club"};
        WeaponType[] types = {WeaponType.ShortMeleeWeapon, WeaponType.Spear, WeaponType.ShortMeleeWeapon};
        float[] damages = {25f, 30f, 20f};
        EnemyDatabase.EnemyDatabaseEnemy[] enemies = new EnemyDatabase.EnemyDatabaseEnemy[kinds.Length*2];
        for (int i = 0; i < enemies.Length; i++) {
            int k = i/2;
            bool blue = i%2 == 0;
            Unit.UnitType side = blue ? Unit.UnitType.Blue : Unit.UnitType.Red;
            CharacterBodyParts parts = character((blue ? "Ally" : "Enemy") + kinds[k], side, blood);
            MeleeAI ai = parts.gameObject.AddComponent<MeleeAI>();
            ai.followPlayer = true;
            ai.moveSlowlyTowardsFarTargets = true;
            parts.rightHand = child("RightHand", parts.gameObject, new Vector3(0f, 1.2f, 0.4f));
            // The club is blunt: it bruises and splashes blood instead of cutting.
            Weapon weapon = holdWeapon(weapons[k], parts.rightHand, damages[k], types[k]);
            weapon.cutEnemy = k != 2;
            weapon.createBloodSplash = k == 2;

            enemies[i] = new EnemyDatabase.EnemyDatabaseEnemy();
            enemies[i].prefab = parts.gameObject;
            enemies[i].id = i + 1;
            enemies[i].type = side;
            enemies[i].description = (blue ? "Blue " : "Red ") + kinds[k].ToLower() + " with a " + weapons[k].ToLower();
        }
        EnemyDatabase database = ScriptableObject.CreateInstance<EnemyDatabase>();
        database.enemies = enemies;
        return database;
    }

    /// <summary>
    /// Seven pieces in the order KingOfTheHillGamePanel reads them.
    /// </summary>
    static GameObjectDatabase armorDatabase() {
        string[] names = {"Helmet", "ChestPlate", "HeavyChestPlate", "RightArmPlate", "LeftArmPlate", "RightLegPlate", "LeftLegPlate"};
        GameObject[] pieces = new GameObject[names.Length];
        for (int i = 0; i < names.Length; i++) {
            pieces[i] = new GameObject(names[i]);
            pieces[i].AddComponent<Armor>();
            pieces[i].AddComponent<BoxCollider>();
        }
        GameObjectDatabase database = ScriptableObject.CreateInstance<GameObjectDatabase>();
        database.objects = pieces;
        return database;
    }

    /// <summary>
    /// The player, with a small skeleton (its forward is -x, its right +z) and a third-person
    /// camera. The bones carry the fist, the shield holder and the armour.
    /// </summary>
    static GameObject player(GameObject blood) {
        CharacterBodyParts parts = character("Character", Unit.UnitType.Blue, blood);
        GameObject root = parts.gameObject;
        // The pivot is at the feet, so the controller stands on the ground there.
        root.AddComponent<CharacterController>().center = new Vector3(0f, 1f, 0f);

        GameObject camera = child("Main Camera", root, new Vector3(3f, 2f, 0f));
        camera.AddComponent<Camera>();
        camera.tag = "MainCamera";

        CharacterArmorBones bones = root.AddComponent<CharacterArmorBones>();
        bones.middle = child("Spine", root, new Vector3(0f, 1f, 0f));
        GameObject head = child("Head", bones.middle, new Vector3(0f, 0.6f, 0f));
        bones.head_end = child("Head_end", head, new Vector3(0f, 0.25f, 0f));
        bones.rightArm = child("RightArm", bones.middle, new Vector3(0f, 0.45f, 0.25f));
        bones.leftArm = child("LeftArm", bones.middle, new Vector3(0f, 0.45f, -0.25f));
        bones.rightLeg = child("RightLeg", bones.middle, new Vector3(0f, -0.1f, 0.12f));
        bones.leftLeg = child("LeftLeg", bones.middle, new Vector3(0f, -0.1f, -0.12f));
        parts.rightHand = child("RightHand", bones.rightArm, new Vector3(0f, -0.5f, 0f));
        GameObject leftHand = child("LeftHand", bones.leftArm, new Vector3(0f, -0.5f, 0f));
        child("ShieldHolder", leftHand, Vector3.zero);

        CharacterAnimationHelper animationHelper = root.AddComponent<CharacterAnimationHelper>();
        animationHelper.headBone = head.transform;
        animationHelper.leftHandBone = leftHand.transform;

        Weapon fist = holdWeapon("Fist", parts.rightHand, 10f, WeaponType.None);
        fist.cutEnemy = false;
        root.AddComponent<CharacterMovementController>().fistWeapon = fist.gameObject;

        // The clips whose events the controller handles; their lengths are the HUD's reload times.
        root.GetComponent<Animator>().clips = new[] {
            clip("IsAttacking", 0.6f, "AttackFinished"),
            clip("IsThrowingWeapon", 0.5f, "ThrowCurrentWeapon"),
            clip("IsShooting", 0.3f, "OnShoot", WeaponType.Bow),
            clip("IsShooting", 0.3f, "CrossbowShoot", WeaponType.Crossbow),
            clip("IsShooting", 0.3f, "OnShoot", WeaponType.HandCannon),
            clip("IsReloading", 2.08f, "OnReloadingFinished", WeaponType.Bow),
            clip("IsReloading", 2.08f, "OnReloadingFinished", WeaponType.Crossbow),
            clip("IsReloading", 6.9264f, "OnReloadingFinished", WeaponType.HandCannon)
        };
        return root;
    }

    /// <summary>
    /// A placeholder clip (no pose) that sends eventName at its end; with a weapon kind, only while
    /// that kind is held.
    /// </summary>
    static AnimatorClip clip(string parameter, float length, string eventName, WeaponType? weapon = null) {
        AnimatorClip clip = new AnimatorClip();
        clip.parameter = parameter;
        clip.length = length;
        clip.eventName = eventName;
        clip.condition = weapon == null ? null : "WeaponType";
        clip.conditionValue = (int) weapon.GetValueOrDefault();
        return clip;
    }

    static GameObject targetPoint() {
        GameObject marker = new GameObject("TargetPoint");
        marker.AddComponent<MeshFilter>().mesh = new Mesh();
        marker.AddComponent<MeshRenderer>();
        return marker;
    }

    /// <summary>
    /// What every character has: its side, 100 health, a body with blood, a collider and an
    /// Animator.
    /// </summary>
    static CharacterBodyParts character(string name, Unit.UnitType side, GameObject blood) {
        GameObject root = new GameObject(name);
        root.AddComponent<Unit>().unitType = side;
        root.AddComponent<HealthComponent>().maxHealth = 100f;
        root.AddComponent<CapsuleCollider>();
        root.AddComponent<Animator>();
        CharacterBodyParts parts = root.AddComponent<CharacterBodyParts>();
        parts.bloodSplashPrefab = blood;
        return parts;
    }

    /// <summary>
    /// A weapon held in the hand: frozen to it, as CharacterMovementController.pickupWeapon does.
    /// </summary>
    static Weapon holdWeapon(string name, GameObject hand, float damage, WeaponType type) {
        GameObject go = child(name, hand, Vector3.zero);
        go.AddComponent<BoxCollider>();
        Rigidbody body = go.AddComponent<Rigidbody>();
        body.useGravity = false;
        body.constraints = RigidbodyConstraints.FreezeRotation | RigidbodyConstraints.FreezePosition;
        Weapon weapon = go.AddComponent<Weapon>();
        weapon.damage = damage;
        weapon.type = type;
        return weapon;
    }

    static GameObject child(string name, GameObject parent, Vector3 localPosition) {
        GameObject go = new GameObject(name);
        go.transform.SetParent(parent.transform);
        go.transform.localPosition = localPosition;
        return go;
    }
}
