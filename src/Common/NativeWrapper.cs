/*
 * A lazily created singleton that checks whether other apps are installed through NativeUtils, and
 * launches them through the current activity's PackageManager over the Android Java bridge.
 */
using UnityEngine;

namespace Common
{
    // Other apps on the device, by package id (Android).
    public class NativeWrapper
    {
        static NativeWrapper instance;

        public static NativeWrapper Instance
        {
            get { return instance ?? (instance = new NativeWrapper()); }
        }

        public bool IsAppInstalled(string packageId)
        {
            return NativeUtils.IsAppInstalled(packageId);
        }

        // Starts the app's launcher activity.
        public void OpenApp(string packageId, string extra)
        {
            // The PackageManager and the launch intent are Java proxies, which the using blocks
            // dispose of once startActivity has been called.
            using (AndroidJavaObject packageManager = NativeUtils.CurrentActivity.Call<AndroidJavaObject>("getPackageManager"))
            using (AndroidJavaObject intent = packageManager.Call<AndroidJavaObject>("getLaunchIntentForPackage", packageId))
                NativeUtils.CurrentActivity.Call("startActivity", intent);
        }
    }
}
