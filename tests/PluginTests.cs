/*
 * Runs game code built on the plug-ins. A pointer bobs on a looping tween that stops once its
 * object is destroyed. Achievement extra data and the app config are read from JSON.
 */
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

// The game's own code that runs on the plug-ins: a DOTween loop and the SimpleJSON readers.
public class PluginTests
{
    [Fact]
    public void GymPointerBobsBetweenItsPositionsUntilDestroyed()
    {
        var go = new GameObject("pointer");
        go.AddComponent<GymPointerAnim>();
        Player.RunSeconds(1f);
        // After one second the pointer is at local y 2, and after two seconds at y 3.
        Assert.Equal(new Vector3(0, 2, 0), go.transform.localPosition);
        Player.RunSeconds(1f);
        Assert.Equal(new Vector3(0, 3, 0), go.transform.localPosition);
        Player.RunSeconds(0.5f);
        Object.Destroy(go);
        Player.RunFrame();
        // Once the object has been destroyed, a further second leaves the position unchanged, so
        // the tween no longer runs.
        var stopped = go.transform.localPosition;
        Player.RunSeconds(1f);
        Assert.Equal(stopped, go.transform.localPosition);
    }

    [Fact]
    public void AchievementExtraDataIsReadAsStrings()
    {
        var data = new AcheivementData(1, "n", "d", 1, 1, 1, 1, "{\"count\":5,\"target\":\"x\"}");
        // The JSON number 5 comes back as the string "5", and a missing key gives an empty string.
        Assert.Equal("5", data.GetData("count"));
        Assert.Equal("x", data.GetData("target"));
        Assert.Equal("", data.GetData("missing"));
    }

    [Fact]
    public void AppConfigReadsTheAndroidKeys()
    {
        var config = new McAppConfig(SimpleJSON.JSON.Parse(
            "{\"appversion_android\":1.5,\"assets_android\":\"a/\",\"bundleUrl\":\"http://h/\",\"appstore_android\":\"s\",\"webUrl\":\"w\"}"));
        Assert.Equal(1.5f, config.AppVersion);
        Assert.Equal("a/", config.AssetPath);
        // The Android keys are read, and the bundle URL gets the platform folder "android/"
        // appended.
        Assert.Equal("http://h/android/", config.BundleURL);
    }
}
