/*
 * Keeps a Toggle, an int PlayerPrefs key holding 1 or 0, and a static bool field of Settings named
 * by settingsVariableName in step. A missing key is seeded from the toggle's current state, and
 * Settings keeps its default. Otherwise the toggle and the field take the stored value.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Toggle))]
public class BooleanPlayerPrefsToggle : MonoBehaviour
{
    public string playerPrefsValue;
    public string settingsVariableName;

    // Use this for initialization
    void Start()
    {
        // Added before the stored value is applied, so setting isOn to a different value also runs
        // this handler. The field is then set again below for the case where no change event
        // fires.
        gameObject.GetComponent<Toggle>().onValueChanged.AddListener(delegate { toggleValueChanged(gameObject.GetComponent<Toggle>().isOn); });
        if (!PlayerPrefs.HasKey(playerPrefsValue))
            PlayerPrefs.SetInt(playerPrefsValue, System.Convert.ToInt32(gameObject.GetComponent<Toggle>().isOn));
        else
        {
            gameObject.GetComponent<Toggle>().isOn = System.Convert.ToBoolean(PlayerPrefs.GetInt(playerPrefsValue));
            typeof(Settings).GetField(settingsVariableName).SetValue(null, gameObject.GetComponent<Toggle>().isOn);
        }
    }

    void toggleValueChanged(bool isOn)
    {
        PlayerPrefs.SetInt(playerPrefsValue, System.Convert.ToInt32(isOn));
        typeof(Settings).GetField(settingsVariableName).SetValue(null, gameObject.GetComponent<Toggle>().isOn);
    }
}
