using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Fills the Image on this object over a span of game time, then hides a panel.
/// </summary>
public class ProgressbarLerp : MonoBehaviour
{
    public void StartLerp(float seconds, GameObject panel)
    {
        StartCoroutine(lerp(seconds, panel));
    }

    IEnumerator lerp(float seconds, GameObject panel)
    {
        Image bar = GetComponent<Image>();
        float elapsed = 0f;
        while (elapsed < seconds)
        {
            bar.fillAmount = elapsed / seconds;
            yield return null;
            elapsed += Time.deltaTime;
        }
        bar.fillAmount = 1f;
        panel.SetActive(false);
    }
}
