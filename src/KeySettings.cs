/*
 * Runs the key-binding settings screen and colors every KeyButton in the scene by whether its
 * binding clashes with another. legalKeyAssigned is the shared check: Start runs it once after
 * capturing the default colors, and the restore button runs it again after resetting and saving
 * the controls. The back button loads MainMenu only when the check passes, and otherwise shows the
 * illegal-assignment panel.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class KeySettings : MonoBehaviour
{

    public Button restoreDefaultsButton;

    public Button backToMenuButton;

    public GameObject illegalKeyAssignmentPanel;

    // save default color into variable because it is reacquired with every illegal keyAssignment
    ColorBlock defaultColor;

    void Start()
    {
        restoreDefaultsButton.onClick.AddListener(() =>
        {
            Controls.restoreDefaults();
            Controls.saveControls();
            foreach (KeyButton kb in GameObject.FindObjectsOfType<KeyButton>())
            {
                kb.updateVisuals();
            }
            // Reapplies the clash coloring to match the restored bindings.
            legalKeyAssigned();
        });

        backToMenuButton.onClick.AddListener(() =>
        {
            if (!legalKeyAssigned())
            {
                illegalKeyAssignmentPanel.SetActive(true);
            }
            else
            {
                SceneManager.LoadScene("MainMenu");
            }
        });

        // Read from the first KeyButton found, and every button is later reset to it, so all key
        // buttons are assumed to share one color setup. It has to be read before the
        // legalKeyAssigned call below, which writes it onto each button.
        defaultColor = GameObject.FindObjectsOfType<KeyButton>()[0].GetComponent<Button>().colors;

        legalKeyAssigned();
    }

    /// <summary>
    /// Method checks if same keys are assigned to unrelevant controls
    /// </summary>
    /// <returns>Returns true if legal key was assigned</returns>
    public bool legalKeyAssigned()
    {
        bool isLegal = true;

        KeyButton[] keyButtons = GameObject.FindObjectsOfType<KeyButton>();

        for (int i = 0; i < keyButtons.Length; i++)
        {
            // becomes != null, if the same key is assigned anywhere
            KeyButton conflictingControl = null;

            for (int z = 0; z < keyButtons.Length; z++)
            {
                // compare only different buttons that do not require another key
                if(keyButtons[i] != keyButtons[z] && !keyButtons[i].requireOtherKey && !keyButtons[z].requireOtherKey)
                {
                    // A clash means both buttons have the same key, or button i has no key. Either
                    // case counts only when the two buttons share the same gameButton, so an
                    // unbound key is marked only if another button with that gameButton exists and
                    // neither requires another key.
                    if ((KeyButton.getValue(keyButtons[i].controlsName) == KeyButton.getValue(keyButtons[z].controlsName)) 
                            || KeyButton.getValue(keyButtons[i].controlsName) == KeyCode.None)
                    {
                        if(keyButtons[i].gameButton == keyButtons[z].gameButton)
                        {
                            conflictingControl = keyButtons[z];
                        }
                    }
                }
            }

            if(conflictingControl == null)
            {
                keyButtons[i].GetComponent<Button>().colors = defaultColor;
            }   
            else
            {
                // ColorBlock is a struct, so this edits a copy and defaultColor stays unchanged
                // for the other buttons.
                ColorBlock tempColorBlock = defaultColor;
                tempColorBlock.normalColor = new Color(249f / 255f, 44f / 255f, 44f / 255f);
                keyButtons[i].GetComponent<Button>().colors = tempColorBlock;
                // One clash fails the whole check, but the loop still runs on so that every button
                // gets its color.
                isLegal = false;
            }
        }
        return isLegal;
    }
}
