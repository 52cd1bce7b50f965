/*
 * Shows the level bundles found in the LevelBundles folder under the data path as a scrolling
 * list. Start loads every bundle file and records a collapsed flag for each. drawList rebuilds the
 * whole list from those two parallel lists, adding a row per level under each expanded bundle.
 * Bundle rows toggle their flag and call drawList again, and level rows start the chosen level.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class LevelBundlesPanel : MonoBehaviour
{
    [Header("Scene Objects")]
    public ScrollRect scrollView;
    public RectTransform scrollViewContent;
    public GameObject bundlePrefab;
    public GameObject bundleLevelPrefab;

    [Header("Visuals")]
    public Sprite notExpandedSprite;
    public Sprite expandedSprite;

    [Header("Prefabs")]
    public GameObject playerPrefab;
    public GameObject targetPrefab;

    [HideInInspector]
    public List<bool> expanded = new List<bool>();

    List<LevelBundle> installedBundles = new List<LevelBundle>();
    /// <summary>
    /// Gap added after each bundle and its level rows.
    /// </summary>
    float margin = 5;

    // Use this for initialization
    void Start ()
    {
        installedBundles = new List<LevelBundle>();
        expanded = new List<bool>();

        string path = Application.dataPath + "\\LevelBundles";

        // Creates the folder on first use so GetFiles has a directory to read.
        if (!System.IO.Directory.Exists(path))
            System.IO.Directory.CreateDirectory(path);

        // A file that fails to load is skipped. The flag is added only after the bundle loads, so
        // both lists stay the same length.
        foreach (string p in System.IO.Directory.GetFiles(path))
            if (p.Contains(".xml"))
                try
                {
                    installedBundles.Add(LevelBundleHelper.loadBundle(p));
                    expanded.Add(false);
                }
                catch { }

        drawList();
    }

    public void drawList()
    {
        // GetComponentsInChildren also returns the content's own transform, which is kept. Every
        // other descendant is destroyed before the rows are rebuilt.
        foreach (Transform t in scrollViewContent.GetComponentsInChildren<Transform>())
            if (t != scrollViewContent.transform)
                Destroy(t.gameObject);

        // The running vertical offset, always zero or negative.
        float yOffset = 0;

        for (int i=0; i<installedBundles.Count; i++)
        {
            GameObject bundle = Instantiate(bundlePrefab);
            bundle.transform.SetParent(scrollViewContent.transform);
            bundle.transform.localScale = new Vector3(1, 1, 1);
            // Each row is anchored at half its width and centered half its height below the
            // running offset, then the offset drops by its height. With bundle rows 40 high, level
            // rows 30 high and the margin 5, an expanded bundle with two levels has centers at
            // -20, -55 and -85. It leaves the offset at -105, so the next bundle centers at -125.
            bundle.GetComponent<RectTransform>().anchoredPosition = new Vector2(bundle.GetComponent<RectTransform>().sizeDelta.x / 2f, yOffset - bundle.GetComponent<RectTransform>().sizeDelta.y / 2f);
            yOffset -= bundle.GetComponent<RectTransform>().sizeDelta.y;

            bundle.GetComponent<LevelBundlePrefab>().bundle = installedBundles[i];
            bundle.GetComponent<LevelBundlePrefab>().index = i;
            bundle.GetComponent<LevelBundlePrefab>().nameText.text = installedBundles[i].bundleName;
            bundle.GetComponent<LevelBundlePrefab>().authorText.text = installedBundles[i].bundleAuthor;

            if (expanded[i]) //Expanded
            {
                // The first Button in the bundle row gets the sprite that shows its expanded or
                // collapsed state.
                bundle.GetComponentInChildren<Button>().GetComponent<Image>().sprite = expandedSprite;

                for (int k=0;k<installedBundles[i].levels.Length;k++)
                {
                    GameObject levelPrefab = Instantiate(bundleLevelPrefab);
                    levelPrefab.transform.SetParent(scrollViewContent.transform);
                    levelPrefab.transform.localScale = new Vector3(1, 1, 1);
                    levelPrefab.GetComponent<RectTransform>().anchoredPosition = new Vector2(levelPrefab.GetComponent<RectTransform>().sizeDelta.x / 2f, yOffset - levelPrefab.GetComponent<RectTransform>().sizeDelta.y / 2f);
                    yOffset -= levelPrefab.GetComponent<RectTransform>().sizeDelta.y;

                    // The level's button gets a LevelBundleLevelButton carrying its data, and the
                    // row's first Text shows the level name.
                    levelPrefab.GetComponentInChildren<Button>().gameObject.AddComponent<LevelBundleLevelButton>().data = installedBundles[i].levels[k].levelData;
                    levelPrefab.GetComponentInChildren<Text>().text = installedBundles[i].levels[k].levelName;
                }
            }
            else //Not Expanded
            {
                bundle.GetComponentInChildren<Button>().GetComponent<Image>().sprite = notExpandedSprite;
            }

            yOffset -= margin;
        }

        // The content height becomes the total space used, trailing margin included, so the scroll
        // range covers every row.
        scrollViewContent.sizeDelta = new Vector2(scrollViewContent.sizeDelta.x, Mathf.Abs(yOffset));
    }
}
