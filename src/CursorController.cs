/*
 * Locks and hides the cursor, or frees and shows it, depending on pause, spectate and end-of-game
 * state. It is checked every frame, and each branch writes the cursor only when its state differs.
 */
using UnityEngine;

public class CursorController : MonoBehaviour {
    private PauseMenu pauseMenu;
    private EndGamePanel endGamePanel;
    private GameObject customBattleCanvas;

    [HideInInspector]
    public bool keepCursorUnlocked;

	private void Start () {
        // PauseMenu must exist when the scene starts; EndGamePanel and CustomBattleStartCanvas are
        // optional.
        pauseMenu = GameObject.Find("PauseMenu").GetComponent<PauseMenu>();
        if (GameObject.Find("EndGamePanel") != null)
            endGamePanel = GameObject.Find("EndGamePanel").GetComponent<EndGamePanel>();
        customBattleCanvas = GameObject.Find("CustomBattleStartCanvas");
    }
	
	private void Update () {
        //if cursor must remain unlocked
        if (keepCursorUnlocked) {
            if (Cursor.lockState != CursorLockMode.None) {
                Cursor.lockState = CursorLockMode.None;
                Cursor.visible = true;
            }
        }
        else {
            //if player is in spectate mode
            if (pauseMenu.isSpectating) {
                // While spectating, the cursor is locked only while the aim key is held.
                if (Input.GetKey(Controls.aimKey)) {
                    if (Cursor.lockState != CursorLockMode.Locked) {
                        Cursor.lockState = CursorLockMode.Locked;
                        Cursor.visible = false;
                    }
                }
                else {
                    if (Cursor.lockState != CursorLockMode.None) {
                        Cursor.lockState = CursorLockMode.None;
                        Cursor.visible = true;
                    }
                }
            }
            else {
                // Without an end-game panel the game never counts as finished, so the lock stays
                // allowed.
                bool enableCursorLock = false;
                if (endGamePanel == null)
                    enableCursorLock = true;
                else if (!endGamePanel.isGameFinished)
                    enableCursorLock = true;
                //if pause menu is opened, disable cursor lock
                if (pauseMenu.backGroundPanel.gameObject.activeInHierarchy || customBattleCanvas != null || enableCursorLock == false) {
                    if (Cursor.lockState != CursorLockMode.None) {
                        Cursor.lockState = CursorLockMode.None;
                        Cursor.visible = true;
                    }
                }
                else {
                    if (Cursor.lockState != CursorLockMode.Locked) {
                        Cursor.lockState = CursorLockMode.Locked;
                        Cursor.visible = false;
                    }
                }
            }
        }
    }
}
