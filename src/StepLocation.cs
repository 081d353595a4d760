/*
 * Holds one timestamped position: longitude and latitude as floats and the time as a string, which
 * MovmentAnalyzer reads with Convert.ToInt64.
 */
using UnityEngine;

public class StepLocation
{
    private float longtitude;
    private float latitude;
    private string time;

    /// <summary>
    /// Takes the time first, then longitude, then latitude.
    /// </summary>
    public StepLocation(string dattime,float longtitude, float latitude)
    {
        this.longtitude = longtitude;
        this.latitude = latitude;
        this.time = dattime;
    }

    public float Longtitude
    {
        get
        {
            return longtitude;
        }

        set
        {
            longtitude = value;
        }
    }

    public float Latitude
    {
        get
        {
            return latitude;
        }

        set
        {
            latitude = value;
        }
    }

    public string Datetime
    {
        get
        {
            return time;
        }

        set
        {
            time = value;
        }
    }
}
