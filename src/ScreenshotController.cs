/*
 * Survives scene loads and, when F12 is pressed, saves a PNG named from the current date and time
 * with the cursor hidden, showing the cursor again afterwards if it was visible.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;

public class ScreenshotController : MonoBehaviour
{

    void Awake()
    {
        DontDestroyOnLoad(gameObject);
    }

    void Update()
    {
        if (Input.GetKeyDown(KeyCode.F12))
        {
            StartCoroutine(captureScreenshot());
        }
    }

    IEnumerator captureScreenshot()
    {
        string fileName = DateTime.Now.ToShortDateString() + DateTime.Now.ToLongTimeString();
        // Colons and slashes from the date and time formats are removed because they cannot appear
        // in a file name.
        fileName = fileName.Replace(":", string.Empty).Replace("/", string.Empty);
        fileName = fileName + ".png";
        yield return null;

        bool cursorWasVisible = Cursor.visible;
        Cursor.visible = false; // cursor visibility effects the screenshot, and may or may not be wanted when taking a screenshot

        // Waiting for the end of the frame lets the frame without the cursor finish rendering
        // before the capture.
        yield return new WaitForEndOfFrame();

        string finalPath = "Screenshot_" + fileName;

        Application.CaptureScreenshot(finalPath);

        if (cursorWasVisible == true)
        {
            Cursor.visible = true;
        }

        yield break;
    }
}
