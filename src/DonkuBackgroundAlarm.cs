/*
 * Lazily created singleton that wraps a Java helper object and forwards alarm calls to it over
 * JNI. The helper is fetched by calling the Java class's static "Instance" method with the current
 * activity. Scheduling is skipped while McAppController reports notifications off, but cancelling
 * always goes through.
 */
using UnityEngine;

class DonkuBackgroundAlarm
{
    const string notImplementedMessage = "This function does not implemented in current platform.";

    static DonkuBackgroundAlarm instance = null;

    AndroidJavaObject alarmHelper;

    public static DonkuBackgroundAlarm Instance
    {
        get
        {
            if (instance == null)
                instance = new DonkuBackgroundAlarm();
            return instance;
        }
    }

    DonkuBackgroundAlarm()
    {
        alarmHelper = GetHelperInstance();
    }

    AndroidJavaObject AlarmHelper
    {
        get
        {
            // The helper is fetched again if the field was left null.
            if (alarmHelper == null)
                alarmHelper = GetHelperInstance();
            return alarmHelper;
        }
    }

    AndroidJavaObject GetHelperInstance()
    {
        using (var _DonkuBackgroundAlarmClass = new AndroidJavaClass("com.valletix.donku.backgroundjobs.DonkuBackgroundAlarm"))
        {
            var instance = _DonkuBackgroundAlarmClass.CallStatic<AndroidJavaObject>("Instance", NativeUtils.CurrentActivity);
            return instance;
        }
    }

    ~DonkuBackgroundAlarm()
    {
        // The finalizer releases the JNI reference held for the helper.
        alarmHelper.Dispose();
    }

    public void SetDonkuAlarmInterval(string title,string desc,int second,bool repeat)
    {
        // With notifications switched off, the method returns without reaching native code, so no
        // alarm is scheduled.
        if (!McAppController.instance.IsNotifcationOn) return;
        AlarmHelper.Call("setDonkuAlarmInterval",title,desc,second,repeat);
    }

    public void CancelAllAlarm()
    {
        AlarmHelper.Call("cancelAllAlarm");
    }

}
