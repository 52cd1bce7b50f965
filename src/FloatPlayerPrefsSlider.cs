/*
 * Keeps a Slider, a float PlayerPrefs key and a static float field of Settings named by
 * settingsVariableName in step. A missing key is seeded from the slider. Otherwise the slider is
 * set from the key, which Unity clamps to the slider's range, and the field takes the slider's
 * value.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Slider))]
public class FloatPlayerPrefsSlider : MonoBehaviour
{
    public string playerPrefsValue;
    public string settingsVariableName;

    // Use this for initialization
    void Start ()
    {
        gameObject.GetComponent<Slider>().onValueChanged.AddListener(delegate { sliderValueChanged(gameObject.GetComponent<Slider>().value); });
        if(!PlayerPrefs.HasKey(playerPrefsValue))
            PlayerPrefs.SetFloat(playerPrefsValue, gameObject.GetComponent<Slider>().value);
        else
        {
            gameObject.GetComponent<Slider>().value = PlayerPrefs.GetFloat(playerPrefsValue);
            typeof(Settings).GetField(settingsVariableName).SetValue(null, gameObject.GetComponent<Slider>().value);
        }
    }

    void sliderValueChanged(float value)
    {
        PlayerPrefs.SetFloat(playerPrefsValue, value);
        typeof(Settings).GetField(settingsVariableName).SetValue(null, gameObject.GetComponent<Slider>().value);
    }
}
