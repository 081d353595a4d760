/*
 * Holds one movement result as five plain floats (calories, distance, step count, speed and
 * elapsed time), each behind a get/set property with no checks; MovmentAnalyzer.analyze builds one
 * from a location history.
 */
using UnityEngine;

public class MovementStatics
{
    //卡洛里
    float calories;
    //距離
    float distance;
    //步數
    float stepCount;
    //速度
    float speed;
    //時間
    float deltatime;

    /// <summary>
    /// Arguments are stored as given; analyze passes distance in km, a step count of 1 and speed as
    /// distance divided by elapsed time.
    /// </summary>
    public MovementStatics(float _calories, float _distance, float _stepCount, float _speed, float _deltatime)
    {
        calories = _calories;
        distance = _distance;
        stepCount = _stepCount;
        speed = _speed;
        deltatime = _deltatime;
    }

    public float Calories
    {
        get
        {
            return calories;
        }

        set
        {
            calories = value;
        }
    }

    public float Distance
    {
        get
        {
            return distance;
        }

        set
        {
            distance = value;
        }
    }

    public float StepCount
    {
        get
        {
            return stepCount;
        }

        set
        {
            stepCount = value;
        }
    }

    public float Speed
    {
        get
        {
            return speed;
        }

        set
        {
            speed = value;
        }
    }

    /// <summary>
    /// Holds the summed differences between point Datetime strings read as integers, in whatever
    /// unit those strings count.
    /// </summary>
    public float Deltatime
    {
        get
        {
            return deltatime;
        }

        set
        {
            deltatime = value;
        }
    }

}
