/*
 * Sets up the main menu. It hides the mode selection and equipment panels, seeds camera and
 * control settings in PlayerPrefs on first use, and starts a coroutine that downloads release
 * information. getInfo splits the downloaded text into key/value pairs. From these the menu shows
 * the next release time or, when the remote version index is higher, a link to the download site.
 * Loading any level while this object exists clears the current custom battle data.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class MainMenu : MonoBehaviour
{
    public GameObject GameModeSelectionPanel;
    public Text versionText;
    public Text releaseText;
    bool downloadListenerAdded = false;

    public GameObject equipmentPanel;

    // Use this for initialization
    void Start ()
    {
        GameModeSelectionPanel.SetActive(false);
        equipmentPanel.gameObject.SetActive(false);

        // Each camera component is written only when its key is missing, so values saved earlier
        // are never replaced by the defaults.
        if (!PlayerPrefs.HasKey("cameraPosX"))
            PlayerPrefs.SetFloat("cameraPosX", CameraSettings.defaultCameraPosition.x);

        if (!PlayerPrefs.HasKey("cameraPosY"))
            PlayerPrefs.SetFloat("cameraPosY", CameraSettings.defaultCameraPosition.y);

        if (!PlayerPrefs.HasKey("cameraPosZ"))
            PlayerPrefs.SetFloat("cameraPosZ", CameraSettings.defaultCameraPosition.z);

        if (!PlayerPrefs.HasKey("cameraRotX"))
            PlayerPrefs.SetFloat("cameraRotX", CameraSettings.defaultCameraRotation.x);

        if (!PlayerPrefs.HasKey("cameraRotY"))
            PlayerPrefs.SetFloat("cameraRotY", CameraSettings.defaultCameraRotation.y);

        if (!PlayerPrefs.HasKey("cameraRotZ"))
            PlayerPrefs.SetFloat("cameraRotZ", CameraSettings.defaultCameraRotation.z);

        // The marker key tells a first launch apart. Only then are the controls reset to defaults
        // and saved; every later launch loads the saved ones.
        if (!PlayerPrefs.HasKey("AlreadyStartedOneTime"))
        {
            PlayerPrefs.SetInt("AlreadyStartedOneTime", 1);
            Controls.restoreDefaults();
            Controls.saveControls();
        }
        else
            Controls.loadControls();

        versionText.text = "Full Release 2a";

        try
        {
            StartCoroutine(downloadInfoAsync());
        }
        catch (Exception e)
        {
            releaseText.text = "Could not gather update information. Please check your internet connection";
        }
    }

    IEnumerator downloadInfoAsync()
    {
        WWW web = new WWW("http://game-info.example/ancientwarfare2-data");
        yield return web;
        // On any download error the message is shown and the coroutine ends before parsing.
        if (!string.IsNullOrEmpty(web.error))
        {
            releaseText.text = "Could not gather update information. Please check your internet connection";
            yield break;
        }
        string source = web.text;
        Dictionary<string, string> info = getInfo(source);

        string date = "";
        // Both parts must be present and together match dd.MM.yyyy HH:mm, or ParseExact throws and
        // the rest of the coroutine does not run.
        info.TryGetValue("NextReleaseDate", out date);

        string time = "";
        info.TryGetValue("NextReleaseTime", out time);

        date = date + " " + time;
        DateTime nextRelease = System.DateTime.ParseExact(date, "dd.MM.yyyy HH:mm", System.Globalization.CultureInfo.InvariantCulture);

        string version = "";
        // int.Parse throws if VersionIndex is missing or not a whole number.
        info.TryGetValue("VersionIndex", out version);

        // The remote value is compared against this build's versionIndex, and any higher number
        // counts as a newer release.
        bool newVersion = Version.versionIndex < int.Parse(version);

        // Hours and minutes are padded to two digits, so 9 and 5 show as 09:05, and the month
        // number is turned into its English name.
        releaseText.text = "Next Update: " + nextRelease.Day + " " + monthName(nextRelease.Month) + ", " + (nextRelease.Hour < 10 ? "0" + nextRelease.Hour : nextRelease.Hour.ToString()) + ":" + (nextRelease.Minute < 10 ? "0" + nextRelease.Minute : nextRelease.Minute.ToString());
        // A newer version replaces the release time text and makes the text clickable through its
        // TextButton.
        if (newVersion)
        {
            releaseText.text = "Good news, a new version is out! Click here to visit the download site";
            releaseText.GetComponent<TextButton>().onClick.AddListener(delegate { Application.OpenURL("http://game-downloads.example/ancient-warfare-2/"); });
        }
    }

    /// <summary>
    /// Maps 1 to 12 to English month names; any other number returns an empty string.
    /// </summary>
    string monthName(int month)
    {
        string mon = "";

        switch (month)
        {
            case 1:
                mon = "January";
                break;
            case 2:
                mon = "February";
                break;
            case 3:
                mon = "March";
                break;
            case 4:
                mon = "April";
                break;
            case 5:
                mon = "May";
                break;
            case 6:
                mon = "June";
                break;
            case 7:
                mon = "July";
                break;
            case 8:
                mon = "August";
                break;
            case 9:
                mon = "September";
                break;
            case 10:
                mon = "October";
                break;
            case 11:
                mon = "November";
                break;
            case 12:
                mon = "December";
                break;
        }

        return mon;
    }

    /// <summary>
    /// Reads key=value pairs, each wrapped in its own pair of %%% markers. For %%%Key=Value%%% the
    /// opening marker ends at 3 and the closing one starts at 12, so the block is Key=Value. The
    /// search resumes after the closing marker, so any text between pairs is skipped. Parsing stops
    /// at the first block that lacks an opening marker, a closing marker or an equals sign.
    /// </summary>
    Dictionary<string, string> getInfo(string source)
    {
        Dictionary<string, string> pairs = new Dictionary<string, string>();
        string rest = source;

        while (true)
        {
            string infoStart = "%%%";

            // The -1 check comes before the marker's length is added, so a text that ends right
            // after a block stops here.
            int currentPos = rest.IndexOf(infoStart);
            if (currentPos == -1)
                break;
            currentPos += infoStart.Length;

            int nextPos = rest.IndexOf(infoStart, currentPos);
            if (nextPos == -1)
                break;

            string block = rest.Substring(currentPos, Mathf.Abs(currentPos - nextPos));
            // Removes any percent signs left in the block, such as from a marker run longer than
            // three, so neither key nor value can contain one.
            block = block.Replace("%", string.Empty);

            if (block.IndexOf("=") == -1) break;
            // The key is everything before the first equals sign and the value everything after
            // it, so a value may itself contain equals signs. A repeated key makes Add throw.
            string key = block.Remove(block.IndexOf("="));
            block = block.Substring(block.IndexOf("=") + 1);
            pairs.Add(key, block);
            rest = rest.Substring(nextPos + infoStart.Length);
        }

        return pairs;
    }

    /// <summary>
    /// Each call flips the panel between shown and hidden.
    /// </summary>
    public void showGameModeSelectionPanel()
    {
        GameModeSelectionPanel.SetActive(!GameModeSelectionPanel.activeInHierarchy);
    }

    public void closeGame()
    {
        Application.Quit();
    }

    /// <summary>
    /// Runs on each scene load while this object exists and clears any custom battle data still
    /// held in the static runtime store.
    /// </summary>
    void OnLevelWasLoaded()
    {
        if (CustomBattleEditorRuntimeData.currentBattleData != null)
            CustomBattleEditorRuntimeData.currentBattleData = null;
    }
}
