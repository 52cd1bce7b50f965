/*
 * Starts a King of the Hill match. On click it copies the chosen map, the slider values, the team
 * toggle and the equipment choices into the static KingOfTheHillData, then loads the KingOfTheHill
 * scene, where those static fields still hold them.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

[RequireComponent(typeof(Button))]
public class KingOfTheHillPlayButton : MonoBehaviour
{
    public MapSelector mapSelector;
    public Slider playerAmount;
    public Slider captureTime;
    public Slider respawnTime;
    public Toggle fairTeams;
    public EquipmentPanel equipmentPanel;

    // Use this for initialization
    void Start ()
    {
        gameObject.GetComponent<Button>().onClick.AddListener(delegate { buttonClicked(); });
    }

    void buttonClicked()
    {
        // Slider values are cast to int, which drops any fraction, so 4.7 becomes 4. Init runs
        // before the equipment fields are written.
        KingOfTheHillData.Init(mapSelector.selectedMap, (int)playerAmount.value, (int)captureTime.value, (int)respawnTime.value, fairTeams.isOn);
        KingOfTheHillData.weaponPrefab = equipmentPanel.selectedWeaponPrefab;
        KingOfTheHillData.shieldPrefab = equipmentPanel.selectedShieldPrefab;
        KingOfTheHillData.useHelmet = equipmentPanel.useHelmet;
        KingOfTheHillData.useChestPlate = equipmentPanel.useChestPlate;
        KingOfTheHillData.useHeavyChestPlate = equipmentPanel.useHeavyChestPlate;
        KingOfTheHillData.useArmPlate = equipmentPanel.useArmPlate;
        KingOfTheHillData.useLegPlate = equipmentPanel.useLegPlate;
        SceneManager.LoadScene("KingOfTheHill");
    }
}
