using System.Collections;
using UnityEngine;

/// <summary>
/// Sets the game speed: stops it for setup, sets it, or slows it to a stop when a game ends.
/// </summary>
public class TimeController : MonoBehaviour
{
    // real seconds that lerpToEnd takes to bring time to a stop
    const float endLerpSeconds = 2f;

    public void stopTime()
    {
        Time.timeScale = 0f;
    }

    public void setTimeScale(float scale)
    {
        Time.timeScale = scale;
    }

    public void lerpToEnd()
    {
        StartCoroutine(lerpTimeToZero());
    }

    /// <summary>
    /// Counts real time, since scaled time slows down with the lerp itself.
    /// </summary>
    IEnumerator lerpTimeToZero()
    {
        float startScale = Time.timeScale;
        float elapsed = 0f;
        while (elapsed < endLerpSeconds)
        {
            Time.timeScale = Mathf.Lerp(startScale, 0f, elapsed / endLerpSeconds);
            yield return null;
            elapsed += Time.unscaledDeltaTime;
        }
        Time.timeScale = 0f;
    }
}
