/*
 * Row for one bundle in LevelBundlesPanel. Its expand button flips this row's entry in the panel's
 * expanded list and has the panel redraw the whole list, this row included.
 */
using UnityEngine;
using UnityEngine.UI;

public class LevelBundlePrefab : MonoBehaviour
{
    public Text nameText;
    public Text authorText;
    public Button expandButton;

    [HideInInspector]
    public LevelBundle bundle;
    [HideInInspector]
    public int index;

    // Use this for initialization
    void Start ()
    {
        expandButton.onClick.AddListener(delegate
        {
            gameObject.GetComponentInParent<LevelBundlesPanel>().expanded[index] = !gameObject.GetComponentInParent<LevelBundlesPanel>().expanded[index];
            gameObject.GetComponentInParent<LevelBundlesPanel>().drawList();
        });
    }
}
