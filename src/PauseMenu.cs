using UnityEngine;

/// <summary>
/// The pause menu: Escape opens its panel and stops the game's time, and closes it again, giving
/// back the speed the game had. CursorController reads its state.
/// </summary>
public class PauseMenu : MonoBehaviour
{
    public bool isSpectating;
    public GameObject backGroundPanel;

    float timeScaleBeforePause = 1f;

    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            if (backGroundPanel.activeSelf)
            {
                backGroundPanel.SetActive(false);
                Time.timeScale = timeScaleBeforePause;
            }
            else
            {
                timeScaleBeforePause = Time.timeScale;
                Time.timeScale = 0f;
                backGroundPanel.SetActive(true);
            }
        }
    }
}
