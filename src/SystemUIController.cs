using UnityEngine;

public class SystemUIController : MonoBase
{
    private static AndroidJavaObject cv;
    public static void Run()
    {
        if (cv != null)
        {
            cv.Call("setSystemUiVisibility", 2);
        }
    }

    protected override void Awake()
    {
        if (Application.platform == RuntimePlatform.Android)
        {
            var unity = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            var activity = unity.GetStatic<AndroidJavaObject>("currentActivity");
            var window = activity.Call<AndroidJavaObject>("getWindow");
            cv = window.Call<AndroidJavaObject>("getDecorView");

            // View calls must run on the Android UI thread, so Run is posted there instead of
            // called directly.
            var p = new AndroidJavaRunnable(Run);
            activity.Call("runOnUiThread", p);
        }
    }

}
