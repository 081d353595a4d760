/*
 * Static accessors over Input.gyro: forward and up vectors, a look rotation built from them, and
 * an Euler angle relative to the attitude stored by Reset, which is zero until Reset runs.
 */
using UnityEngine;

public static class GyroscopeHelper
{
    public static Quaternion Angle
    {
        get
        {
            Vector3 angle = Input.gyro.attitude.eulerAngles - referenceAttitudeEuler;
            // X and Y are swapped, with the new y negated, and each component is wrapped into 0 to
            // 360.
            angle = new Vector3(Mathf.Repeat(angle.y, 360f), -Mathf.Repeat(angle.x, 360f), Mathf.Repeat(angle.z, 360f));
            return Quaternion.Euler(angle);
        }
    }

    public static Quaternion Test
    {
        get
        {
            return Quaternion.LookRotation(Forward, Up);
        }
    }

    public static Vector3 Forward
    {
        get
        {
            return Input.gyro.attitude * Vector3.forward;
        }
    }

    public static Vector3 Up
    {
        get
        {
            return -Input.gyro.gravity;
        }
    }

    public static void Reset()
    {
        referenceAttitudeEuler = Input.gyro.attitude.eulerAngles;
    }

    private static Vector3 referenceAttitudeEuler;
}
