/*
 * Sends player events to Firebase Analytics through two static helpers, and both switch collection
 * on before every call, so callers need no separate setup step in this class. LogAC also
 * overwrites one user property named by GA_APP_NAME with the latest key and value, and it tags the
 * event with the account id from GetAccount. Log instead prefixes the event name and sends only
 * the item parameter. The GA_KEY constants are the keys callers pass in.
 */
using UnityEngine;

using Firebase.Analytics;
using UnityEngine.UI;

public class AnalyticsManager
{
    public const string GA_APP_NAME = "HOKU";

    public const string GA_KEY_PLAYER_NAME = "PLAYER_NAME";
    public const string GA_KEY_PLAYER_GENDER = "PLAYER_GENDER";
    public const string GA_KEY_PLAYER_AGE = "PLAYER_AGE";
    public const string GA_KEY_PLAYER_HEIGHT = "PLAYER_HEIGHT";
    public const string GA_KEY_PLAYER_WEIGHT = "PLAYER_WEIGHT";
    public const string GA_KEY_PLAYER_TOTAL_PLAYED = "PLAYER_TOTAL_PLAYED";
    public const string GA_KEY_PLAYER_TOTAL_RAISE = "PLAYER_TOTAL_RAISE";
    public const string GA_KEY_PLAYER_TOTAL_STEP = "PLAYER_TOTAL_STEP";
    public const string GA_KEY_PLAYER_COINS_EARNED = "PLAYER_COINS_EARNED";
    public const string GA_KEY_PLAYER_GEMS_EARNED = "PLAYER_GEMS_EARNED";
    public const string GA_KEY_PLAYER_TOTAL_RUNNING_DISTANCE = "PLAYER_TOTAL_RUNNING_DISTANCE";
    public const string GA_KEY_PLAYER_PLAY_TENNIS_TIME = "PLAYER_PLAY_TENNIS_TIME";
    public const string GA_KEY_PLAYER_PLAY_MUSIC_TIME = "PLAYER_PLAY_MUSIC_TIME";
    public const string GA_KEY_PLAYER_CROP_ITEM = "PLAYER_CROP_ITEM";
    public const string GA_KEY_PLAYER_BUY_ITEM = "PLAYER_BUY_ITEM";
    public const string GA_KEY_PLAYER_FIND_FARM_CYSTRAL = "PLAYER_FIND_FARM_CYSTRAL";
    public const string GA_KEY_PLAYER_FIND_GPS_CYSTRAL = "PLAYER_FIND_GPS_CYSTRAL";
    public const string GA_KEY_PLAYER_FIND_CYSTRAL = "PLAYER_FIND_CYSTRAL";
    public const string GA_KEY_USE_FACILITY = "PLAYER_USE_FACILITY";
    public const string GA_KEY_ATE_FOOD = "PLAYER_ATE_FOOD";
    public const string GA_KEY_FISHING_TIME = "PLAYER_USE_FISHING";
    public const string GA_KEY_SICK_TIME = "HOKU_SICK_TIME";
    public const string GA_KEY_BUY_EGG = "HOKU_BUY_EGG";

    private static AnalyticsManager mAnalyticsManager;

    public static string GetAccount()
    {
        // Uses the id saved in PlayerPrefs under "uuid", falling back to the device identifier
        // when none is saved.
        return PlayerPrefs.GetString("uuid", SystemInfo.deviceUniqueIdentifier);
    }

    public static void LogAC(string key, string value)
    {
        FirebaseAnalytics.SetAnalyticsCollectionEnabled(true);
        // Every call writes the same property, so only the latest pair survives; key
        // PLAYER_BUY_ITEM with value "egg" stores GA_APP_NAME followed by "_PLAYER_BUY_ITEM_egg".
        FirebaseAnalytics.SetUserProperty(GA_APP_NAME, string.Format("{0}_{1}_{2}", GA_APP_NAME, key, value));

        // The key is both the event name and the parameter name, and the value is sent with "item
        // " in front.
        FirebaseAnalytics.LogEvent(key, new Parameter("userid", GetAccount()),
                new Parameter(key, string.Format("item {0}", value)));
    }

    public static void Log(string key, string value)
    {
        FirebaseAnalytics.SetAnalyticsCollectionEnabled(true);
        // The prefix is literal text matching GA_APP_NAME plus an underscore; Log("SCORE", "5")
        // sends the event with SCORE set to "item 5".
        FirebaseAnalytics.LogEvent(string.Format("HOKU_{0}", key), new Parameter(key, string.Format("item {0}", value))); 
    }
}
