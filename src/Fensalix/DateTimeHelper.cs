using System;

// Unix time: seconds since 1970-01-01 UTC. Local times are converted to UTC first; the times
// read back are UTC.
public static class DateTimeHelper
{
    static readonly DateTime Epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

    public static long ToUnixTime(DateTime dateTime)
    {
        return (long)Math.Floor(ToUnixTimeFloat(dateTime));
    }

    public static double ToUnixTimeFloat(DateTime dateTime)
    {
        if (dateTime.Kind == DateTimeKind.Local)
            dateTime = dateTime.ToUniversalTime();
        return TimeSpanAccurate.ToAccurateSecond(dateTime - Epoch);
    }

    public static DateTime FromUnixTime(double seconds)
    {
        return Epoch + TimeSpanAccurate.FromSecond(seconds);
    }
}
