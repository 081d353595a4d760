/*
 * Converts fractional amounts to a TimeSpan by multiplying by the ticks per unit and rounding to
 * the nearest tick. The reverse direction divides the tick count as a double, and the float forms
 * narrow that double only at the end.
 */
using System;

// Conversions between numbers of seconds, minutes, hours or days and TimeSpan, done on ticks:
// TimeSpan.FromSeconds and its kin round to whole milliseconds.
public static class TimeSpanAccurate
{
    public static TimeSpan FromSecond(double seconds)
    {
        // Example: 0.25 s times 10,000,000 ticks per second gives 2,500,000 ticks.
        return new TimeSpan((long)Math.Round(seconds * TimeSpan.TicksPerSecond));
    }

    public static TimeSpan FromMinute(double minutes)
    {
        return new TimeSpan((long)Math.Round(minutes * TimeSpan.TicksPerMinute));
    }

    public static TimeSpan FromHour(double hours)
    {
        return new TimeSpan((long)Math.Round(hours * TimeSpan.TicksPerHour));
    }

    public static double ToAccurateDay(TimeSpan span)
    {
        return (double)span.Ticks / TimeSpan.TicksPerDay;
    }

    public static double ToAccurateSecond(TimeSpan span)
    {
        return (double)span.Ticks / TimeSpan.TicksPerSecond;
    }

    public static float ToAccurateSecondF(TimeSpan span)
    {
        return (float)ToAccurateSecond(span);
    }

    public static float ToAccurateMillisecondF(TimeSpan span)
    {
        // Dividing by 10,000 ticks keeps the sub-millisecond part, so 15,000 ticks gives 1.5 ms.
        return (float)((double)span.Ticks / TimeSpan.TicksPerMillisecond);
    }

    public static float ToAccurateMinuteF(this TimeSpan span)
    {
        return (float)((double)span.Ticks / TimeSpan.TicksPerMinute);
    }

    public static float ToAccurateDayF(this TimeSpan span)
    {
        return (float)ToAccurateDay(span);
    }
}
