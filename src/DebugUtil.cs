using System;
using System.Collections;
using UnityEngine;
using System.IO;

/// <summary>
///  Debug helper class that provides functionalities similar to task manager
/// </summary>
public class DebugUtil
{
    #region screenshot

    /// <summary>
    /// Whether a screenshot is being taken.
    /// </summary>
    protected static bool m_isScreenshot = false;

    /// <summary>
    /// Saves as PNG.
    /// </summary>
    /// <param name='tex'>
    /// Tex.
    /// </param>
    /// <param name='relPath'>
    /// Rel path.
    /// </param>
    public static void SaveAsPNG(Texture2D tex, String relPath)
    {
        byte[] arBytes = tex.EncodeToPNG();
        // The path is relative to persistentDataPath, and an existing file with the same name is
        // overwritten.
        string filePath = Path.Combine(Application.persistentDataPath, relPath);
        File.WriteAllBytes(filePath, arBytes);
        Debug.Log("Texture saved as: " + filePath);
    }

    /// <summary>
    /// Encodes to PNG
    /// </summary>
    /// <param name='tex'>
    /// Tex.
    /// </param>
    /// <param name='bytes'>
    /// Bytes.
    /// </param>
    public static void EncodeToPNG(Texture2D tex, ref byte[] bytes)
    {
        // Same encoding as SaveAsPNG, but the bytes go to the caller instead of a file.
        bytes = tex.EncodeToPNG();
    }

    #region queries

    /// <summary>
    /// Gets a value indicating whether this instance is taking screenshot.
    /// </summary>
    /// <value>
    /// <c>true</c> if this instance is taking screenshot; otherwise, <c>false</c>.
    /// </value>
    public static bool IsTakingScreenshot { get { return m_isScreenshot; } }
    #endregion

    /// <summary>
    /// Takes a full screen shot.
    /// </summary>
    /// <returns>
    /// The coroutine.
    /// </returns>
    /// <param name='texAction'>
    /// Receives the captured texture.
    /// </param>
    public static IEnumerator CoFullscreenShot(Action<Texture2D> texAction)
    {
        // Callers can poll IsTakingScreenshot while the capture is in progress.
        m_isScreenshot = true;

        // Hide the debug menu so it does not show in the captured frame. Its earlier value is
        // restored after the callback.
        bool orig = Globals.Instance.m_systemSettings.m_enableDebugMenu;
        Globals.Instance.m_systemSettings.m_enableDebugMenu = false;
        // ReadPixels needs the finished frame, so wait until rendering is done.
        yield return new WaitForEndOfFrame();

        Texture2D tex = DrawUtil.ReadFrameBuffer(new Rect(0.0f, 0.0f, Screen.width, Screen.height));
        // The callback owns the new texture and is responsible for destroying it, as
        // TakeScreenShot does.
        texAction(tex);

        Globals.Instance.m_systemSettings.m_enableDebugMenu = orig;

        m_isScreenshot = false;
    }

    /// <summary>
    /// Waits for two touch releases that mark opposite corners, then captures the region between
    /// them.
    /// </summary>
    public static IEnumerator CoCroppedScreenShot(Action<Texture2D> texAction)
    {
        m_isScreenshot = true;
        bool orig = Globals.Instance.m_systemSettings.m_enableDebugMenu;
        Globals.Instance.m_systemSettings.m_enableDebugMenu = false;

        bool hasFirst = false;
        Vector2 first = new Vector2(0.0f, 0.0f);
        Vector2 second = new Vector2(0.0f, 0.0f);

        while (true)
        {
            // One event is read per frame, and frames without an ended touch are skipped.
            yield return null;

            TouchEventArgs tea = InputManager.GetEvent<TouchEventArgs>();
            if (tea == null || tea.touchEvent.phase != TouchPhase.Ended)
            {
                continue;
            }

            if (!hasFirst)
            {
                hasFirst = true;
                first = tea.touchEvent.position;
            }
            else
            {
                second = tea.touchEvent.position;
                break;
            }
        }

        yield return new WaitForEndOfFrame();

        float minX = Math.Min(first.x, second.x);
        float maxX = Math.Max(first.x, second.x);
        float minY = Math.Min(first.y, second.y);
        float maxY = Math.Max(first.y, second.y);

        // Corners may come in any order, and each side is at least 1 pixel. E.g. taps at (300,50)
        // and (100,200) give origin (100,50) and size 200 by 150.
        Rect rect = new Rect(minX, minY, Math.Max(1.0f, maxX - minX), Math.Max(1.0f, maxY - minY));

        Texture2D tex = DrawUtil.ReadFrameBuffer(rect);
        texAction(tex);

        Globals.Instance.m_systemSettings.m_enableDebugMenu = orig;
        m_isScreenshot = false;
    }

    #region debug menu functions
    /// <summary>
    /// Takes the screen shot.
    /// </summary>
    [DebugMenuItem("QA/Screenshot")]
    public static void TakeScreenShot()
    {
        // DebugUtil is not a MonoBehaviour, so the coroutine runs on the Globals object.
        Globals.Instance.StartCoroutine(DebugUtil.CoCroppedScreenShot((texShot) =>
        {
            SaveAsPNG(texShot, "screenshot.png");
            UnityEngine.Object.Destroy(texShot);
        }));
    }
    #endregion
    #endregion

    public static IEnumerator CoStartBuildJob(int changelist)
    {
        string url = Globals.Instance.m_systemSettings.m_debugSettings.m_jenkinsUrlBase + "/buildWithParameters?P4_CL=" + changelist;

        // Waits for the request to finish; the log below runs whether or not it succeeded.
        yield return new WWW(url);

        Debug.Log("Triggered upload of build: " + changelist);
    }

    [DebugMenuItem("QA/Push Build")]
    private static void PushBuild()
    {
        // A negative changelist means it is unknown, and then no job is started.
        if (Globals.Instance.m_changelist < 0)
        {
            Debug.LogError("Unknown changelist number, can't push");
            return;
        }

        Globals.Instance.StartCoroutine(DebugUtil.CoStartBuildJob(Globals.Instance.m_changelist));
    }
}
