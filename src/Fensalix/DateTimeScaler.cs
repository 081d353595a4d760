using System;

// The game clock (UTC) that farm growth, queues and the scheduler run on.
public static class DateTimeScaler
{
    public static DateTime dateTime
    {
        get { return DateTime.UtcNow; }
    }
}
