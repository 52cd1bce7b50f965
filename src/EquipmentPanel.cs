using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The equipment the player chose for King of the Hill: a weapon and a shield from the weapon
/// database, or none (fists, no shield), and the armour pieces that are switched on.
/// </summary>
public class EquipmentPanel : MonoBehaviour
{
    public WeaponDatabase weaponDatabase;

    [Header("UI")]
    // Each click picks the next entry, and none after the last; the button's text names the choice.
    public Button weaponButton;
    public Button shieldButton;
    public Toggle helmetToggle;
    public Toggle chestPlateToggle;
    public Toggle heavyChestPlateToggle;
    public Toggle armPlateToggle;
    public Toggle legPlateToggle;

    public GameObject selectedWeaponPrefab;
    public GameObject selectedShieldPrefab;
    public bool useHelmet;
    public bool useChestPlate;
    public bool useHeavyChestPlate;
    public bool useArmPlate;
    public bool useLegPlate;

    int weaponIndex = -1;
    int shieldIndex = -1;

    void Start()
    {
        showChoice(weaponButton, null);
        showChoice(shieldButton, null);
        weaponButton.onClick.AddListener(delegate
        {
            weaponIndex = next(weaponIndex, weaponDatabase.weapons.Length);
            selectedWeaponPrefab = weaponIndex < 0 ? null : weaponDatabase.weapons[weaponIndex].prefab;
            showChoice(weaponButton, selectedWeaponPrefab);
        });
        shieldButton.onClick.AddListener(delegate
        {
            shieldIndex = next(shieldIndex, weaponDatabase.shields.Length);
            selectedShieldPrefab = shieldIndex < 0 ? null : weaponDatabase.shields[shieldIndex].prefab;
            showChoice(shieldButton, selectedShieldPrefab);
        });

        useHelmet = helmetToggle.isOn;
        helmetToggle.onValueChanged.AddListener(delegate (bool on) { useHelmet = on; });
        useChestPlate = chestPlateToggle.isOn;
        chestPlateToggle.onValueChanged.AddListener(delegate (bool on) { useChestPlate = on; });
        useHeavyChestPlate = heavyChestPlateToggle.isOn;
        heavyChestPlateToggle.onValueChanged.AddListener(delegate (bool on) { useHeavyChestPlate = on; });
        useArmPlate = armPlateToggle.isOn;
        armPlateToggle.onValueChanged.AddListener(delegate (bool on) { useArmPlate = on; });
        useLegPlate = legPlateToggle.isOn;
        legPlateToggle.onValueChanged.AddListener(delegate (bool on) { useLegPlate = on; });
    }

    // After the last entry comes none (-1), then the first again.
    static int next(int index, int count)
    {
        return index + 1 < count ? index + 1 : -1;
    }

    static void showChoice(Button button, GameObject prefab)
    {
        button.GetComponentInChildren<Text>().text = prefab == null ? "None" : prefab.name;
    }
}
