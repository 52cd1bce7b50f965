/*
 * Opens the address stored in url with the system's default handler whenever the attached Button
 * is clicked.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Button))]
public class URLButton : MonoBehaviour
{
    public string url;

    // Use this for initialization
    void Start ()
    {
        gameObject.GetComponent<Button>().onClick.AddListener(delegate { buttonClicked(); });
    }

    void buttonClicked()
    {
        Application.OpenURL(url);
    }
}
