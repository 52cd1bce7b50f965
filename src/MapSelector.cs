/*
 * Lets the player step through a list of maps with left and right buttons, showing the current
 * map's icon on this Image. selectedMap gives the prefab of the map shown.
 */
using UnityEngine;
using UnityEngine.UI;

[System.Serializable]
public class Map
{
    public GameObject prefab;
    public Sprite icon;
}

[RequireComponent(typeof(Image))]
public class MapSelector : MonoBehaviour
{
    public Map[] maps;

    public Button leftButton;
    public Button rightButton;

    int index = 0;

    // Use this for initialization
    void Start ()
    {
        index = 0;
        rightButton.onClick.AddListener(delegate
        {
            index++;
            // The index wraps at both ends: with three maps, right from 2 goes to 0 and left from
            // 0 goes to 2.
            if (index > maps.Length - 1)
                index = 0;
            setImage();
        });
        leftButton.onClick.AddListener(delegate
        {
            index--;
            if (index < 0)
                index = maps.Length - 1;
            setImage();
        });
        // maps must hold at least one entry, since setImage reads maps[0] here.
        setImage();
    }

    void setImage()
    {
        gameObject.GetComponent<Image>().sprite = maps[index].icon;
    }

    public GameObject selectedMap {
        get
        {
            return maps[index].prefab;
        }
    }
}
