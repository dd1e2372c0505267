/*
 * On Android, fetches the current activity's window decor view at startup and applies a system UI
 * visibility setting to it through the Java bridge.
 */
using UnityEngine;

public class SystemUIController : MonoBase
{
    private static AndroidJavaObject m_decorView;
    public static void Run()
    {
        // Stays null off Android, so Run then does nothing.
        if (m_decorView != null)
        {
            m_decorView.Call("setSystemUiVisibility", 2);
        }
    }

    protected override void Awake()
    {
        if (Application.platform == RuntimePlatform.Android)
        {
            var unity = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            var activity = unity.GetStatic<AndroidJavaObject>("currentActivity");
            var window = activity.Call<AndroidJavaObject>("getWindow");
            m_decorView = window.Call<AndroidJavaObject>("getDecorView");

            var runnable = new AndroidJavaRunnable(Run);
            // Android views must be changed on the UI thread, so Run is posted there instead of
            // being called on Unity's thread.
            activity.Call("runOnUiThread", runnable);
        }
    }

}
