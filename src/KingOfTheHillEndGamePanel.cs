/*
 * Ends a King of the Hill match once either team's remaining time reaches zero: a blue timer at
 * zero means red won, and a red timer at zero means blue won.
 */
using UnityEngine;
using UnityEngine.UI;

public class KingOfTheHillEndGamePanel : EndGamePanel
{
    [Header("Scene Objects")]
    public KingOfTheHillGamePanel kingOfTheHillGamePanel;

    private void Start()
    {
        base.Start();
    }

    private void Update()
    {
        if(kingOfTheHillGamePanel.blueTime <= 0)
        {
            endGame("Red guys won!", redWinColor);
        }
        else if(kingOfTheHillGamePanel.redTime <= 0)
        {
            endGame("Blue guys won!", blueWinColor);
        }
    }
}
