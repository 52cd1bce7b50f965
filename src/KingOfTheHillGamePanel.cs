/*
 * Runs a King of the Hill match. Start calls setUpGame with time stopped; it spawns the map,
 * grass, flag and both teams, then starts the respawn coroutine, resumes time and hands off to the
 * unit manager. Each frame, Update drains the timer of the team that does not hold the hill, shows
 * both timers, and gives the hill to whichever team has more units inside its radius. placePlayer
 * puts AI units and the player character on spawn points and equips the character, while
 * respawnUpdate and respawnPlayer refill dead slots after the configured delay. The public timers
 * are read by the end-game panel.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class KingOfTheHillGamePanel : MonoBehaviour
{
    /// <summary>
    /// World-space spawn positions, shuffled again each time placePlayer has used all of them.
    /// </summary>
    private Vector3[] spawnPoints_blue;
    private Vector3[] spawnPoints_red;
    private Vector3 hillPoint;

    private KingOfTheHillMap currentMap;

    /// <summary>
    /// Prefabs chosen for each slot; the spawned arrays hold the live instance of each slot at the
    /// same index.
    /// </summary>
    private GameObject[] bluePlayers;
    private GameObject[] redPlayers;

    private GameObject[] spawnedBluePlayers;
    private GameObject[] spawnedRedPlayers;
    /// <summary>
    /// The live player character; respawnUpdate treats it as dead when it is destroyed or no longer
    /// has a CharacterMovementController.
    /// </summary>
    private GameObject player;

    [Header("UI")]
    public Image blueTeamProgressbar;
    public Text blueTeamText;

    public Image redTeamProgressbar;
    public Text redTeamText;

    public GameObject respawnPanel;
    public Image respawnProgressbar;

    // remaining time of each team
    public float blueTime;
    /// <summary>
    /// Both timers start at captureTime minutes converted to seconds, and a timer at or below zero
    /// ends the match in KingOfTheHillEndGamePanel.
    /// </summary>
    public float redTime;

    public enum HillOwner { None, Blue, Red }
    /// <summary>
    /// Set to None during setup; after that, Update only ever sets it to Blue or Red, never back to
    /// None.
    /// </summary>
    HillOwner hillOwner;

    [Header("Mechanics")]
    public Camera respawnCamera;

    public GameObject playerWeaponPrefab;

    public GameObject ownerFlagPrefab;
    public Material neutralFlagMaterial;
    public Material blueFlagMaterial;
    public Material redFlagMaterial;

    /// <summary>
    /// Returns the flag mesh's object, which is the first child of the spawned flag prefab; the
    /// unit manager reads its position, so this is valid only after setUpGame.
    /// </summary>
    public GameObject OwnerFlag
    {
        get
        {
            return ownerFlag.gameObject;
        }
    }

    private SkinnedMeshRenderer ownerFlag;
    /// <summary>
    /// Radius in world units around hillPoint within which units count toward ownership.
    /// </summary>
    const float hillPointRadius = 20f;

    [Header("SceneObjects")]
    public TimeController tc;
    public RandomEnvironmentGenerator environmentGenerator;

    public UnitManager unitManager;

    void Start()
    {
        setUpGame();
    }

    void Update()
    {
        // just code which counts down respective team
        switch(hillOwner)
        {
            // While blue holds the hill, red's time drains, and the reverse for red; with no
            // owner, neither timer moves.
            case HillOwner.Blue:
                redTime -= Time.deltaTime;
                break;

            case HillOwner.Red:
                blueTime -= Time.deltaTime;
                break;
        }

        // Each team's bar and label show the opponent's remaining time as a share of the full
        // capture time. For example, captureTime 5 gives 300 s; after blue has held the hill for
        // 60 s, redTime is 240, so the blue bar is 0.8 full and reads 240s.
        blueTeamProgressbar.fillAmount = redTime / (KingOfTheHillData.captureTime * 60f);
        blueTeamText.text = Mathf.Round(redTime).ToString() + "s";

        redTeamProgressbar.fillAmount = blueTime / (KingOfTheHillData.captureTime * 60f);
        redTeamText.text = Mathf.Round(blueTime).ToString() + "s";

        // get units on hill, count how many from either team is there
        int blueUnits = 0;
        int redUnits = 0;

        // Counts colliders within the radius that carry a Unit. Empty_AI units are skipped, and
        // any type other than Blue counts as red.
        var cols = Physics.OverlapSphere(hillPoint, hillPointRadius);
        for (int i = 0; i < cols.Length; i++)
        {
            // discovered a unit
            if(cols[i].GetComponent<Unit>() != null)
            {
                if (cols[i].GetComponent<Empty_AI>() != null) continue;

                if (cols[i].GetComponent<Unit>().unitType == Unit.UnitType.Blue)
                {
                    blueUnits++;
                }
                else
                {
                    redUnits++;
                }
            }
        }

        // A tie, including an empty hill, keeps the current owner and flag material.
        if (blueUnits > redUnits)
        {
            hillOwner = HillOwner.Blue;
            ownerFlag.sharedMaterial = blueFlagMaterial;
        }
        else if (redUnits > blueUnits)
        {
            hillOwner = HillOwner.Red;
            ownerFlag.sharedMaterial = redFlagMaterial;
        }
    }

    /// <summary>
    /// Order matters here: spawn points and the flag must exist before any unit is placed, the
    /// spawned arrays before respawnUpdate starts, and the flag before unitManager.StartWork reads
    /// it.
    /// </summary>
    void setUpGame()
    {
        // stop time for initial setup
        tc.stopTime();

        // Reseeds Unity's random generator so that team picks and the unit manager's flag points
        // change from one match to the next.
        UnityEngine.Random.seed = new System.Random().Next(-100000, 100000);

        // Without a map, the rest of setup is skipped and time stays stopped.
        if (KingOfTheHillData.mapPrefab == null)
        {
            Debug.Log("CRITICAL ERROR WHILE LOADING THE KING OF THE HILL MAP!");
            return;
        }

        GameObject go = Instantiate(KingOfTheHillData.mapPrefab, Vector3.zero, KingOfTheHillData.mapPrefab.transform.rotation);
        currentMap = go.GetComponent<KingOfTheHillMap>();

        // Grass covers 70% of the map collider's half-size on each horizontal axis; for example,
        // an x extent of 100 gives 70.
        environmentGenerator.createGrass(go, 0, false, currentMap.terrainType, (int)(go.GetComponent<Collider>().bounds.extents.x * 0.7f), (int)(go.GetComponent<Collider>().bounds.extents.z * 0.7f), 1000, new bool[] { true });

        // calculate transformation on local spawnpoints 
        spawnPoints_blue = new Vector3[currentMap.spawnPoints_blue.Length];
        spawnPoints_red = new Vector3[currentMap.spawnPoints_red.Length];

        for (int i = 0; i < spawnPoints_blue.Length; i++)
        {
            // TransformPoint of the origin gives the marker's world position.
            spawnPoints_blue[i] = currentMap.spawnPoints_blue[i].transform.TransformPoint(Vector3.zero);
        }

        for (int i = 0; i < spawnPoints_red.Length; i++)
        {
            spawnPoints_red[i] = currentMap.spawnPoints_red[i].transform.TransformPoint(Vector3.zero);
        }

        // shuffle spawns
        spawnPoints_blue = spawnPoints_blue.shuffleArray();
        spawnPoints_red = spawnPoints_red.shuffleArray();

        // calculate transformation of hill point
        hillPoint = currentMap.hillPoint.transform.TransformPoint(Vector3.zero);

        // The flag floats 4 units above the hill point; its renderer is the prefab's first child,
        // and its material shows the owner.
        ownerFlag = Instantiate(ownerFlagPrefab, new Vector3(hillPoint.x, hillPoint.y + 4f, hillPoint.z), ownerFlagPrefab.transform.rotation).transform.GetChild(0).GetComponent<SkinnedMeshRenderer>();
        // Stays neutral until one team first outnumbers the other on the hill.
        ownerFlag.sharedMaterial = neutralFlagMaterial;

        // get random players
        bluePlayers = new GameObject[KingOfTheHillData.playerPerTeam];
        redPlayers = new GameObject[KingOfTheHillData.playerPerTeam];

        // Entries are picked at random for each slot, so the same unit type can appear more than
        // once in a team.
        EnemyDatabase database = Resources.Load<EnemyDatabase>("CustomAssets/EnemyDatabase");

        if (KingOfTheHillData.fairTeams)
        {
            for (int i = 0; i < KingOfTheHillData.playerPerTeam; i++)
            {
                // With fairTeams, red mirrors each random blue pick: it takes the red unit whose
                // prefab name matches the blue name with Ally replaced by Enemy, so SpearAlly
                // gives SpearEnemy. If there is no match, a random red unit is used.
                var tempData = database.getKingOfTheHillBlueUnits()[UnityEngine.Random.Range(0, database.getKingOfTheHillBlueUnits().Length)];
                bluePlayers[i] = tempData.prefab;

                tempData = database.getKingOfTheHillRedUnits().FirstOrDefault(n => n.prefab.name == tempData.prefab.name.Replace("Ally", "Enemy"));

                if (tempData == null)
                {
                    tempData = database.getKingOfTheHillRedUnits()[UnityEngine.Random.Range(0, database.getKingOfTheHillRedUnits().Length)];
                    redPlayers[i] = tempData.prefab;
                }
                else
                {
                    redPlayers[i] = tempData.prefab;
                }
            }
        }
        else
        {
            for (int i = 0; i < KingOfTheHillData.playerPerTeam; i++)
            {
                var tempData = database.getKingOfTheHillBlueUnits()[UnityEngine.Random.Range(0, database.getKingOfTheHillBlueUnits().Length)];
                bluePlayers[i] = tempData.prefab;

                tempData = database.getKingOfTheHillRedUnits()[UnityEngine.Random.Range(0, database.getKingOfTheHillRedUnits().Length)];
                redPlayers[i] = tempData.prefab;
            }
        }

        // Start respawn behaviour. 
        // Set array for checking not instantiated units
        spawnedBluePlayers = new GameObject[bluePlayers.Length - 1];
        // Blue gets playerPerTeam minus one AI slots, so the last blue prefab pick is never
        // spawned and the player character takes that place.
        spawnedRedPlayers = new GameObject[redPlayers.Length];

        // -1 because of player
        for (int i = 0; i < spawnedBluePlayers.Length; i++)
        {
            // Units are created far away at 10000 on each axis, and placePlayer then moves them
            // onto a spawn point.
            spawnedBluePlayers[i] = Instantiate(bluePlayers[i], new Vector3(10000, 10000, 10000), bluePlayers[i].transform.rotation);
            placePlayer(spawnedBluePlayers[i]);
        }

        for (int i = 0; i < spawnedRedPlayers.Length; i++)
        {
            spawnedRedPlayers[i] = Instantiate(redPlayers[i], new Vector3(10000, 10000, 10000), redPlayers[i].transform.rotation);
            placePlayer(spawnedRedPlayers[i]);
        }

        // The player character is loaded from Resources and placed on a blue spawn point, the same
        // way as the blue AI units.
        player = Instantiate(Resources.Load<GameObject>("Prefabs/Character"), new Vector3(10000, 10000, 10000), Quaternion.identity);
        placePlayer(player);

        // deactivate respawn camera

        respawnCamera.gameObject.SetActive(false);
        respawnPanel.SetActive(false);

        // start countdown
        blueTime = KingOfTheHillData.captureTime * 60f;
        redTime = KingOfTheHillData.captureTime * 60f;

        hillOwner = HillOwner.None;

        // This must start after spawnedBluePlayers and spawnedRedPlayers exist, because the
        // coroutine sizes its flags from them.
        StartCoroutine(respawnUpdate());

        // finish game setup, resume behaviour
        tc.setTimeScale(1f);

        // Runs last because the King of the Hill unit manager finds this panel and reads
        // OwnerFlag, which exists only once the flag has been spawned above.
        unitManager.StartWork();
    }

    /// <summary>
    /// Method randomly picks a spawn position and adjusts spawn variable
    /// </summary>
    /// <param name="player">Game object of player/unit. Gets modified directly</param>
    void placePlayer(GameObject player)
    {
        // if the spawned unit is the player, add additional armor and weapons if set in KingOfTheHillData
        if(player.GetComponent<CharacterMovementController>() != null)
        {
            // The character always uses the blue spawn points, raised 0.3 units and turned 90
            // degrees about Y, and it shares blueSpawnPointIndex with the blue AI units.
            player.transform.position = new Vector3(spawnPoints_blue[blueSpawnPointIndex].x, spawnPoints_blue[blueSpawnPointIndex].y + 0.3f, spawnPoints_blue[blueSpawnPointIndex].z);
            player.transform.Rotate(0, 90, 0);

            // weapon
            if(player.GetComponent<CharacterMovementController>().currentWeapon == null && KingOfTheHillData.weaponPrefab != null)
            {
                GameObject newWeapon = Instantiate(KingOfTheHillData.weaponPrefab);
                newWeapon.transform.localScale = new Vector3(100, 100, 100);
                player.GetComponent<CharacterMovementController>().pickupWeapon(newWeapon.GetComponent<Weapon>());
            }

            // shield
            if(player.GetComponent<CharacterMovementController>().selectedShield == null && KingOfTheHillData.shieldPrefab != null)
            {
                GameObject newShield = Instantiate(KingOfTheHillData.shieldPrefab);
                player.GetComponent<CharacterMovementController>().pickupShield(newShield.GetComponent<Shield>());
            }

            // armor
            GameObject[] armorDatabase = Resources.Load<GameObjectDatabase>("CustomAssets/ArmorDatabase").objects;

            // HelmetArmor
            if (KingOfTheHillData.useHelmet)
            {
                // The armor database is indexed by slot: 0 helmet, 1 chest, 2 heavy chest, 3 and 4
                // right and left arm, 5 and 6 right and left leg. Each piece is parented to its
                // bone, then set to its Armor default local position and rotation at unit scale.
                GameObject helmet = Instantiate(armorDatabase[0]);
                helmet.transform.SetParent(player.GetComponent<CharacterArmorBones>().head_end.transform);
                helmet.transform.localPosition = helmet.GetComponent<Armor>().defaultPosition;
                helmet.transform.localRotation = Quaternion.Euler(helmet.GetComponent<Armor>().defaultRotation);
                helmet.transform.localScale = new Vector3(1, 1, 1);
            }

            // ChestArmor
            if (KingOfTheHillData.useChestPlate)
            {
                GameObject chest = Instantiate(armorDatabase[1]);
                chest.transform.SetParent(player.GetComponent<CharacterArmorBones>().middle.transform);
                chest.transform.localPosition = chest.GetComponent<Armor>().defaultPosition;
                chest.transform.localRotation = Quaternion.Euler(chest.GetComponent<Armor>().defaultRotation);
                chest.transform.localScale = new Vector3(1, 1, 1);
            }

            // ThoraxArmor
            if (KingOfTheHillData.useHeavyChestPlate)
            {
                GameObject thorax = Instantiate(armorDatabase[2]);
                thorax.transform.SetParent(player.GetComponent<CharacterArmorBones>().middle.transform);
                thorax.transform.localPosition = thorax.GetComponent<Armor>().defaultPosition;
                thorax.transform.localRotation = Quaternion.Euler(thorax.GetComponent<Armor>().defaultRotation);
                thorax.transform.localScale = new Vector3(1, 1, 1);
            }

            // Arms 
            if (KingOfTheHillData.useArmPlate)
            {
                GameObject rarm = Instantiate(armorDatabase[3]);
                rarm.transform.SetParent(player.GetComponent<CharacterArmorBones>().rightArm.transform);
                rarm.transform.localPosition = rarm.GetComponent<Armor>().defaultPosition;
                rarm.transform.localRotation = Quaternion.Euler(rarm.GetComponent<Armor>().defaultRotation);
                rarm.transform.localScale = new Vector3(1, 1, 1);

                GameObject larm = Instantiate(armorDatabase[4]);
                larm.transform.SetParent(player.GetComponent<CharacterArmorBones>().leftArm.transform);
                larm.transform.localPosition = larm.GetComponent<Armor>().defaultPosition;
                larm.transform.localRotation = Quaternion.Euler(larm.GetComponent<Armor>().defaultRotation);
                larm.transform.localScale = new Vector3(1, 1, 1);
            }

            // legs
            if (KingOfTheHillData.useLegPlate)
            {
                GameObject rleg = Instantiate(armorDatabase[5]);
                rleg.transform.SetParent(player.GetComponent<CharacterArmorBones>().rightLeg.transform);
                rleg.transform.localPosition = rleg.GetComponent<Armor>().defaultPosition;
                rleg.transform.localRotation = Quaternion.Euler(rleg.GetComponent<Armor>().defaultRotation);
                rleg.transform.localScale = new Vector3(1, 1, 1);

                GameObject lleg = Instantiate(armorDatabase[6]);
                lleg.transform.SetParent(player.GetComponent<CharacterArmorBones>().leftLeg.transform);
                lleg.transform.localPosition = lleg.GetComponent<Armor>().defaultPosition;
                lleg.transform.localRotation = Quaternion.Euler(lleg.GetComponent<Armor>().defaultRotation);
                lleg.transform.localScale = new Vector3(1, 1, 1);
            }

            // Once every blue point has been used, the array is reshuffled and the index reset, so
            // each point is used once per pass before any repeats.
            blueSpawnPointIndex++;

            if (blueSpawnPointIndex >= this.spawnPoints_blue.Length)
            {
                spawnPoints_blue = spawnPoints_blue.shuffleArray();
                blueSpawnPointIndex = 0;
            }
        }
        else
        {
            // Other objects must carry a Unit. Blue units take blue points and any other type
            // takes red points, placed exactly on the point with no lift or turn.
            if (player.GetComponent<Unit>().unitType == Unit.UnitType.Blue)
            {
                player.transform.position = spawnPoints_blue[blueSpawnPointIndex];
                blueSpawnPointIndex++;

                if (blueSpawnPointIndex >= this.spawnPoints_blue.Length)
                {
                    spawnPoints_blue = spawnPoints_blue.shuffleArray();
                    blueSpawnPointIndex = 0;
                }
            }
            else
            {
                player.transform.position = spawnPoints_red[redSpawnPointIndex];
                redSpawnPointIndex++;

                if (redSpawnPointIndex >= this.spawnPoints_red.Length)
                {
                    spawnPoints_red = spawnPoints_red.shuffleArray();
                    redSpawnPointIndex = 0;
                }
            }
        }
    }

    /// <summary>
    /// Next unused position in each shuffled spawn array; both start at 0 and wrap around with a
    /// reshuffle.
    /// </summary>
    int blueSpawnPointIndex;
    int redSpawnPointIndex;

    /// <summary>
    /// One flag per AI slot, set while a respawn for that slot is waiting; respawnUpdate creates
    /// these arrays.
    /// </summary>
    bool[] blueRespawnPending;
    bool[] redRespawnPending;
    bool playerRespawnPending;

    /// <summary>
    /// Waits respawnTime seconds, then recreates the slot's unit, or the character when player is
    /// true, and clears the matching pending flag so respawnUpdate watches that slot again. index
    /// is not used for the character.
    /// </summary>
    IEnumerator respawnPlayer(bool blue, int index, bool player)
    {
        yield return new WaitForSeconds(KingOfTheHillData.respawnTime);

        if (player)
        {
            // turn off current, respawn camera
            Destroy(Camera.main.gameObject);

            // player died, respawn them
            this.player = Instantiate(Resources.Load<GameObject>("Prefabs/Character"), new Vector3(10000, 10000, 10000), Quaternion.identity);

            placePlayer(this.player);
            playerRespawnPending = false;

            yield break;
        }

        if (blue)
        {
            // The slot is refilled from the prefab chosen at setup, so each slot keeps its unit
            // type across deaths.
            spawnedBluePlayers[index] = Instantiate(bluePlayers[index], new Vector3(10000, 10000, 10000), bluePlayers[index].transform.rotation);
            placePlayer(spawnedBluePlayers[index]);
            blueRespawnPending[index] = false;
        }
        else
        {
            spawnedRedPlayers[index] = Instantiate(redPlayers[index], new Vector3(10000, 10000, 10000), redPlayers[index].transform.rotation);
            placePlayer(spawnedRedPlayers[index]);
            redRespawnPending[index] = false;
        }
    }

    /// <summary>
    /// Watches every slot and starts at most one delayed respawn per dead slot. The
    /// blueRespawnPending, redRespawnPending and playerRespawnPending flags stop duplicate
    /// respawns. It checks only one slot per frame.
    /// </summary>
    IEnumerator respawnUpdate()
    {
        blueRespawnPending = new bool[spawnedBluePlayers.Length];
        redRespawnPending = new bool[spawnedRedPlayers.Length];
        playerRespawnPending = false;

        while (true)
        {
            for (int i = 0; i < spawnedBluePlayers.Length; i++)
            {
                // A slot counts as dead when its object has been destroyed or has lost its Unit
                // component.
                if (spawnedBluePlayers[i] == null || spawnedBluePlayers[i].GetComponent<Unit>() == null)
                {
                    if (!blueRespawnPending[i])
                    {
                        blueRespawnPending[i] = true;
                        StartCoroutine(respawnPlayer(true, i, false));
                    }
                }

                // For example, with 4 blue and 5 red slots, one sweep takes 9 frames before the
                // player check runs.
                yield return new WaitForEndOfFrame();
            }

            for (int i = 0; i < spawnedRedPlayers.Length; i++)
            {
                if (spawnedRedPlayers[i] == null || spawnedRedPlayers[i].GetComponent<Unit>() == null)
                {
                    if (!redRespawnPending[i])
                    {
                        redRespawnPending[i] = true;
                        StartCoroutine(respawnPlayer(false, i, false));
                    }
                }

                yield return new WaitForEndOfFrame();
            }

            // check if player unit is still there
            if(player == null || player.GetComponent<CharacterMovementController>() == null)
            {
                if(!playerRespawnPending)
                {
                    playerRespawnPending = true;
                    StartCoroutine(respawnPlayer(false, -1, true));

                    respawnPanel.SetActive(true);
                    // The progress bar fills over the same respawnTime that respawnPlayer waits
                    // before creating the new character.
                    respawnProgressbar.GetComponent<ProgressbarLerp>().StartLerp(KingOfTheHillData.respawnTime, respawnPanel);

                    yield return new WaitForEndOfFrame();
                }
            }
        }
    }
}
