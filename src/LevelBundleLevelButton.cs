/*
 * Starts one level of a bundle. A click fills the static custom battle runtime store with this
 * button's data, the troop dictionary and the prefabs held by the scene's LevelBundlesPanel, marks
 * the store read only, and loads the battle runtime scene.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class LevelBundleLevelButton : MonoBehaviour
{
    /// <summary>
    /// Assigned by LevelBundlesPanel.drawList right after this component is added.
    /// </summary>
    public CustomBattleData data;

    // Use this for initialization
    void Start ()
    {
        gameObject.GetComponent<Button>().onClick.AddListener(delegate 
        {
            CustomBattleEditorRuntimeData.currentBattleData = data;
            CustomBattleEditorRuntimeData.unitDictionary = CustomBattleEditor.getTroopDictionary();
            CustomBattleEditorRuntimeData.characterPrefab = FindObjectOfType<LevelBundlesPanel>().playerPrefab;
            CustomBattleEditorRuntimeData.targetPrefab = FindObjectOfType<LevelBundlesPanel>().targetPrefab;
            CustomBattleEditorRuntimeData.readOnlyMode = true;
            SceneManager.LoadScene("CustomBattleRuntime");
        });
    }
}
