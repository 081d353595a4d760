/*
 * Turns a history of timestamped longitude/latitude points into a MovementStatics. AnalyzeMovement
 * hands the history's point dictionary to analyze, which walks consecutive points and sums
 * haversine distances in km and timestamp differences. It then asks calculateBurnCalories for
 * calories from the profile's weight, height, age group and sex. That method scales a resting
 * energy estimate by a MET value that getMetsByVelocity picks from speed bands.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

//--------
//---analyze movment by location data
//--------
public class MovmentAnalyzer
{

    //地球半徑
    public const float RADIUS_OF_EARTH = 6378.1f;
    //公里-->英里
    public const float KM2MILES = 0.62137f;


    public MovmentAnalyzer()
    {
    }
    
    public static MovementStatics AnalyzeMovement(StepLocationHistory history,PlayerProfile profile)
    {
        MovementStatics statics = analyze(history.Points,profile);
        return statics;
    }

    public static MovementStatics analyze(Dictionary<string, StepLocation> pts,PlayerProfile profile)
    {

        float deltaDistance = 0.0f;
        float eplasedTime = 0;
        float calories = 0.0f;
        StepLocation lastPt = null;

        // Pairs are taken in the dictionary's enumeration order, so that order decides which
        // points count as neighbours.
        foreach(StepLocation insPt in pts.Values)
        {
            // The first point only seeds lastPt. With fewer than two points both sums stay 0,
            // speed becomes 0/0 = NaN, and calories come out 0 because NaN matches no MET band.
            if (lastPt == null)
            {
                lastPt = insPt;
                continue;
            }

            float delta_long = insPt.Longtitude - lastPt.Longtitude;
            float delta_lat = insPt.Latitude - lastPt.Latitude;
            // Datetime strings must hold integers, because Convert.ToInt64 throws FormatException
            // on other text.
            Int64 diffTime = Convert.ToInt64(insPt.Datetime) - Convert.ToInt64(lastPt.Datetime);
            // Multiplying degrees by PI/360 gives the half-angle in radians; for example, 0.01° of
            // latitude alone gives c ≈ 1.745e-4, about 1.113 km after scaling by the radius.
            float multi = (float)(Math.Pow(Math.Sin(delta_lat*Math.PI/360),2)+Math.Cos(lastPt.Latitude*Math.PI/180)*Math.Cos(insPt.Latitude*Math.PI/180)*Math.Pow(Math.Sin(delta_long*Math.PI/360),2));
            float c = (float)(2 * Math.Atan2(Math.Sqrt(multi), Math.Sqrt(1 - multi)));

            deltaDistance+=Math.Abs(RADIUS_OF_EARTH * c); // table in km
            eplasedTime+=diffTime;
            lastPt = insPt;
        }


        // Passes eplasedTime/3600 as hours, AgeGroup as the age term, and distance over elapsed
        // time as velocity, which is the same value stored as Speed.
        calories = calculateBurnCalories(profile.Weight,profile.Height, profile.AgeGroup, profile.Sex, eplasedTime / 3600, deltaDistance/eplasedTime);
        MovementStatics statics = new MovementStatics(calories, deltaDistance, 1, deltaDistance / eplasedTime, eplasedTime);

        return statics;
    }

    /// <summary>
    /// BMR takes the −161 term for sex 0 and +5 for any other value, and TEE is BMR/24 per hour
    /// times METs and hours; for example, weight 60, height 165, age 30, sex 0 gives BMR 1320.25,
    /// and 6 METs for 1 hour gives 1320.25*6/24 ≈ 330.
    /// </summary>
    public static float calculateBurnCalories(float weight, float height, float age, int sex, float hour,float velocity)
    {
        float BMR = 0f;

        if (sex == 0)
        {
            BMR = 10 * weight + 6.25f * height - 5 * age - 161;
        }
        else
        {
            BMR = 10 * weight + 6.25f * height - 5 * age + 5;
        }
        
        float METs = velocity <= 0 ? 0 : getMetsByVelocity(velocity);
        float TEE = BMR * METs / 24 * hour;
    
        return TEE;
    }

    /// <summary>
    /// Metabolic Equivalent for Task
    /// </summary>
    /// <returns></returns>
    private static float getMetsByVelocity(float velocity)
    {
        float METs = 0f;

        // Bands are upper-inclusive and checked in order, so 2.0 falls in (1.78, 2.23] and returns
        // 8.3.
        if (velocity <= 1.78)
        {
            METs = 6.0f;
        }
        else if (velocity > 1.78 && velocity <= 2.23)
        {
            METs = 8.3f;
        }
        else if (velocity > 2.23 && velocity <= 2.68)
        {
            METs = 9.8f;
        }
        else if (velocity > 2.68 && velocity <= 3.12)
        {
            METs = 11f;
        }
        else if (velocity > 3.12 && velocity <= 3.57)
        {
            METs = 11.8f;
        }
        else if (velocity > 3.57 && velocity <= 4.02)
        {
            METs = 12.8f;
        }
        else if (velocity > 4.02 && velocity <= 4.47)
        {
            METs = 14.5f;
        }
        else if (velocity > 4.47 && velocity <= 4.91)
        {
            METs = 16.0f;
        }
        else if (velocity > 4.91 && velocity <= 5.36)
        {
            METs = 19.0f;
        }
        else if (velocity > 5.36 && velocity <= 5.81)
        {
            METs = 19.8f;
        }
        else if (velocity > 5.81)
        {
            METs = 23;
        }

        return METs;
    }
}
