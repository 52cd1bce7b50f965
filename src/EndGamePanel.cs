using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows the result once a game is over. This object stays active, because CursorController finds
/// it by name; only its child panel is hidden and shown.
/// </summary>
public class EndGamePanel : MonoBehaviour
{
    public GameObject panel;
    public Text resultText;

    public Color redWinColor = Color.red;
    public Color blueWinColor = Color.blue;

    [HideInInspector]
    public bool isGameFinished;

    protected void Start()
    {
        panel.SetActive(false);
    }

    /// <summary>
    /// Only the first call counts, so a result shown stays as it is.
    /// </summary>
    public void endGame(string text, Color color)
    {
        if (isGameFinished)
            return;

        isGameFinished = true;
        resultText.text = text;
        resultText.color = color;
        panel.SetActive(true);
    }
}
