/*
 * Singleton bridge to a Java step-counter helper over JNI. The helper is fetched through a static
 * "Instance" call and given the current activity before any other use. StartService and
 * StopService first ask IsStarted, so binding is requested only when not bound and unbinding only
 * when bound. Steps, Duration and Distance each make a live JNI call on every read; nothing is
 * cached on the C# side.
 */
using UnityEngine;

public class DonkuRunnerNative
{
    const string notImplementedMessage = "This function does not implemented in current platform.";

    static DonkuRunnerNative instance = null;

    AndroidJavaObject donkuStepCounterHelper;

    public static DonkuRunnerNative Instance
    {
        get
        {
            if (instance == null)
                instance = new DonkuRunnerNative();
            return instance;
        }
    }

    DonkuRunnerNative()
    {
        donkuStepCounterHelper = GetHelperInstance();
    }

    AndroidJavaObject DonkuStepCounterHelper
    {
        get
        {
            if (donkuStepCounterHelper == null)
                donkuStepCounterHelper = GetHelperInstance();
            return donkuStepCounterHelper;
        }
    }

    AndroidJavaObject GetHelperInstance()
    {
        using (var _DonkuStepCounterClass = new AndroidJavaClass("com.valletix.donku.runner.DonkuStepCounterHelper"))
        {
            var instance = _DonkuStepCounterClass.CallStatic<AndroidJavaObject>("Instance");
            // The helper is initialised with the activity before it is returned, so each later
            // call sees an initialised object.
            instance.Call("init", NativeUtils.CurrentActivity);
            return instance;
        }
    }

    ~DonkuRunnerNative()
    {
        donkuStepCounterHelper.Dispose();
    }

    public void StartService()
    {
        // IsStarted is itself a JNI call, so each start or stop costs two native round trips.
        if (IsStarted) return;
        DonkuStepCounterHelper.Call("startBindService");
    }

    public void StopService()
    {
        if (!IsStarted) return;
        DonkuStepCounterHelper.Call("stopBindService");
    }

    public bool IsStarted
    {
        get
        {
            return DonkuStepCounterHelper.Call<bool>("isBindedService");
        }
    }


    public int Steps
    {
        get
        {
            // Each read queries native code again; store the value locally if it is needed several
            // times in one frame.
            return DonkuStepCounterHelper.Call<int>("_getStepsJNI");
        }
    }

    public long Duration
    {
        get
        {
            return DonkuStepCounterHelper.Call<long>("_getdurationJNI");
        }
    }

    public float Distance
    {
        get
        {
            return DonkuStepCounterHelper.Call<float>("_distanceJNI");
        }
    }

    public bool IsSupport
    {
        get {
            // This reports true on every device; no native check is made.
            return true;
        }
    }
}
