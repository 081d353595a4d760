// Night is 18:00 to 6:00 local time on the game clock, when SunLightController's sun is below
// the horizon.
public static class DayNightCycle
{
    public static bool IsNight()
    {
        int hour = DateTimeScaler.dateTime.ToLocalTime().Hour;
        return hour < 6 || hour >= 18;
    }
}
