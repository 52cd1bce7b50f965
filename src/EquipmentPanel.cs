using UnityEngine;

/// <summary>
/// The equipment the player chose for King of the Hill.
/// </summary>
public class EquipmentPanel : MonoBehaviour
{
    public GameObject selectedWeaponPrefab;
    public GameObject selectedShieldPrefab;

    public bool useHelmet;
    public bool useChestPlate;
    public bool useHeavyChestPlate;
    public bool useArmPlate;
    public bool useLegPlate;
}
