/*
 * Static helpers that call Android Java classes over JNI. They cover fetching the current activity
 * from UnityPlayer, adding an image to the gallery, checking and opening location settings, and
 * testing whether an app has a launch intent. IsInstalled, OpenCameraAuth and hasAuthorizeCamera
 * make no native call and return fixed results.
 */
using UnityEngine;

/// <summary>
/// Helper class for accessing native features
/// </summary>
public static class NativeUtils
{

    public static AndroidJavaObject CurrentActivity
    {
        get
        {
            // Each read creates and disposes a UnityPlayer class wrapper and returns a new
            // reference to the activity object.
            using (AndroidJavaClass _unityPlayerClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))  // current activity
            {
                return _unityPlayerClass.GetStatic<AndroidJavaObject>("currentActivity");
            }
        }
    }
    
    public static void AddImageToGallery(string path)
    {
        using (var _DonkuUtilsClass = new AndroidJavaClass("com.valletix.donku.runner.DonkuUtils"))
        {
            // The path and the current activity are passed to a static Java method.
            _DonkuUtilsClass.CallStatic("AddImageToGalleryJNI", path, CurrentActivity);
        }
    }

    public static bool IsInstalled(string package)
    {
        return false;
    }

    public static bool CheckLocationSettings()
    {

        // The location service object comes from getSystemService; it is disposed when the using
        // block ends.
        using (var _activity = CurrentActivity.Call<AndroidJavaObject>("getSystemService", "location"))
        {
            // Both the "gps" and "network" providers must be enabled; if either one is off, the
            // method returns false.
            if (!_activity.Call<bool>("isProviderEnabled", "gps"))
            {
                return false;
            }
            if (!_activity.Call<bool>("isProviderEnabled", "network"))
            {
                return false;
            }
        }
        return true;
    }

    public static void ShowLocationSettings()
    {
        // The location settings screen is opened through startActivityForResult with request code
        // 0.
        CurrentActivity.Call("startActivityForResult", new AndroidJavaObject("android.content.Intent", "android.settings.LOCATION_SOURCE_SETTINGS"), 0);
    }


    public static bool IsAppInstalled(string bundleID)
    {
        AndroidJavaClass up = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject currentActivity = up.GetStatic<AndroidJavaObject>("currentActivity");
        AndroidJavaObject packageManager = currentActivity.Call<AndroidJavaObject>("getPackageManager");
        Debug.Log(" ********LaunchOtherApp ");
        AndroidJavaObject launchIntent = null;
        try
        {
            // getLaunchIntentForPackage returns null when the package has no launchable activity;
            // any exception is logged and treated the same way.
            launchIntent = packageManager.Call<AndroidJavaObject>("getLaunchIntentForPackage", bundleID);
        }
        catch (System.Exception ex)
        {
            Debug.Log("exception" + ex.Message);
        }
        // A null intent means the app counts as not installed.
        if (launchIntent == null)
            return false;

        else
            return true;
    }

    public static void OpenCameraAuth(string v)
    {
        
    }
    public static bool hasAuthorizeCamera()
    {
        return true;
    }
}
