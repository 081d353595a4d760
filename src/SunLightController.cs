/*
 * Turns the light around the x axis once per day of DateTimeScaler's local time, and fades its
 * intensity with the sun's height.
 */
using System;
using UnityEngine;

[RequireComponent(typeof(Light))]
public class SunLightController : MonoBehaviour
{
    private DateTime previous;

    private Light light;
    private float intensity;

    private void Awake()
    {
        light = GetComponent<Light>();
    }

    private void Start()
    {
        previous = DateTimeScaler.dateTime.ToLocalTime();

        Vector3 euler = transform.eulerAngles;
        euler.x = 0;
        transform.eulerAngles = euler;

        // The -0.25 offset puts local 06:00 at 0° and noon at 90°.
        transform.Rotate(Vector3.right, GetAngle(-0.25f, true));

        // The inspector intensity is kept as the full-brightness value.
        intensity = light.intensity;
    }

    private void Update()
    {
        // The sine is scaled by 10 and clamped, so full brightness comes once the angle passes
        // about 5.7°, and night gives 0.
        light.intensity = Mathf.Clamp01(Mathf.Sin(GetAngle(-0.25f, true) * Mathf.Deg2Rad) * 10) * intensity;

        float angle = GetAngle(-0.25f, false);
        // Rotates only by the time elapsed since the last frame.
        transform.Rotate(Vector3.right, angle);
    }

    private float GetAngle(float offset, bool fromStartOfDay)
    {
        var currentDateTime = DateTimeScaler.dateTime.ToLocalTime();

        if (fromStartOfDay)
        {
            var diff = currentDateTime - currentDateTime.Date;

            // 360 degree = day
            return Mathf.Repeat(diff.ToAccurateDayF() + offset, 1) * 360;
        }

        var delta = currentDateTime - previous;
        previous = currentDateTime;

        // 360 degree = day
        return Mathf.Repeat(delta.ToAccurateDayF(), 1) * 360;
    }
}
