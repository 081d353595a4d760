/*
 * Tests the downloads, the asset list, saved files, a save-data round trip, Unix time conversion,
 * the level search and JSON child access. Each test builds its own inputs, often as files in a
 * fresh temp folder read back through file URLs. It then runs frames through TestWorld until the
 * callbacks it waits on have fired. The singletons it touches, such as DownloadHandler,
 * AAssetBundleController and FileUtils, live on into later tests, so anything a test attaches to
 * them it also detaches.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using LitJson;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

// Downloads, files, the asset list and the clock that the boot and the save data rest on.
public class ServicesTests
{
    /// <summary>
    /// Each call makes a new folder named with a dash-free GUID, so tests never read each other's
    /// files; nothing here deletes it.
    /// </summary>
    static string TempDir()
    {
        string dir = Path.Combine(Path.GetTempPath(), "fw2-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(dir);
        return dir;
    }

    [Fact]
    public void EachDownloadEndsInExactlyOneOfCompleteOrFail()
    {
        string dir = TempDir();
        File.WriteAllText(Path.Combine(dir, "version.json"), "{\"version\":2}");
        // The trailing slash lets a bare file name be appended to form a file URL for each
        // download.
        string url = new Uri(dir).AbsoluteUri + "/";
        var outcomes = new List<string>();
        // Success records "name:body" and failure records "name:fail", so the final list shows
        // which of the two callbacks each download reached.
        Func<string, DownloadOperation> op = name => new DownloadOperation(url + name,
            t => outcomes.Add(name + ":" + Encoding.UTF8.GetString(t.Response.Data)), t => outcomes.Add(name + ":fail"), t => { });
        DownloadHandler.Instance.addDownloadTask(op("version.json"));
        DownloadHandler.Instance.addDownloadTask(op("missing.json"));
        // This download starts through Get rather than the queue, and its host cannot resolve.
        DownloadHandler.Instance.Get(new DownloadOperation("http://missing.invalid/version.json",
            t => outcomes.Add("host:ok"), t => outcomes.Add("host:fail"), t => { }));
        // RunUntil gives up after 1000 frames; the extra half second afterwards gives any second
        // callback for the same download time to arrive as a fourth entry, which would break the
        // equality.
        TestWorld.RunUntil(() => outcomes.Count >= 3);
        Player.RunSeconds(0.5f);
        // Completion order is not fixed, so the outcomes are sorted; exactly three entries means
        // each download ended once.
        Assert.Equal(new[] { "host:fail", "missing.json:fail", "version.json:{\"version\":2}" }, outcomes.OrderBy(o => o).ToArray());
    }

    [Fact]
    public void AssetListLoadsItsBundlesButSceneBundlesWhenIgnored()
    {
        string dir = TempDir();
        // Empty files exist for "font" and "scenes/farm"; "missing" has no file at all.
        File.WriteAllBytes(Path.Combine(dir, "font"), new byte[0]);
        Directory.CreateDirectory(Path.Combine(dir, "scenes"));
        File.WriteAllBytes(Path.Combine(dir, "scenes", "farm"), new byte[0]);
        string url = new Uri(dir).AbsoluteUri + "/";
        var progress = new List<string>();
        string finished = null;
        Action<string, float> onProgress = (text, v) => progress.Add(text);
        Action<string> onFinished = u => finished = u;
        var manager = AAssetBundleDownloadManager.Instance;
        manager.OnAssetBundleDownloadProgessEvent += onProgress;
        manager.OnAssetBundleDownloadFinishedEvent += onFinished;
        var controller = AAssetBundleController.Instance;
        // Three names separated by CRLF with a trailing line break, yet the progress below counts
        // only two steps, 1/2 then 2/2.
        controller.loadAssetList("font\r\nscenes/farm\r\nmissing\r\n", url, true);
        TestWorld.RunUntil(() => finished != null);
        // The manager outlives this test, so the handlers are removed; otherwise later loads would
        // keep writing into this test's locals.
        manager.OnAssetBundleDownloadProgessEvent -= onProgress;
        manager.OnAssetBundleDownloadFinishedEvent -= onFinished;

        Assert.Equal(url, finished);
        Assert.Equal(new[] { "1/2", "2/2" }, progress);
        Assert.NotNull(controller.GetBundleAsset<Font>("font", "ipaexg"));
        Assert.Null(controller.GetBundleAsset<Font>("scenes/farm", "farm"));
        Assert.Null(controller.GetBundleAsset<Font>("missing", "ipaexg"));
        Assert.Empty(controller.GetBundleAssets<Sprite>("missing", "emoji"));

        // The keys "CachedBuildList" and "CachedBundleURL" are read back through the
        // CacheBuildList and CacheBundleURL properties.
        controller.CachedSetting.save("CachedBuildList", "font");
        controller.CachedSetting.save("CachedBundleURL", url);
        Assert.Equal("font", controller.CachedSetting.CacheBuildList);
        Assert.Equal(url, controller.CachedSetting.CacheBundleURL);
    }

    [Fact]
    public void ProfileSavedToAFileComesBackAndResetDeletesIt()
    {
        var files = FileUtils.Instance;
        // CreateDate is given as UTC so that it can compare exactly after the JSON round trip.
        var profile = new PlayerProfile("Ann", 1, 2, 150f, 45.5f) { CreateDate = new DateTime(2020, 1, 1, 12, 0, 0, DateTimeKind.Utc) };
        files.writeTextFile(profile.ToJSONString(), "playerProfile", ".txt");
        var loaded = new PlayerProfile(files.loadTextFile("playerProfile", ".txt"));
        Assert.Equal(new object[] { "Ann", 1, 2, 150f, 45.5f, profile.CreateDate }, new object[] { loaded.Name, loaded.Sex, loaded.AgeGroup, loaded.Height, loaded.Weight, loaded.CreateDate });
        // Folder and full file name are passed separately; after deletion, loading returns an
        // empty string rather than throwing.
        files.deleteFile(string.Empty, "playerProfile.txt");
        Assert.Equal(string.Empty, files.loadTextFile("playerProfile", ".txt"));

        // Fields absent from the JSON come back as an empty name and zeros.
        var partial = new PlayerProfile("{\"sex\":1}");
        Assert.Equal(new object[] { string.Empty, 1, 0, 0f }, new object[] { partial.Name, partial.Sex, partial.AgeGroup, partial.Weight });

        files.writeBytes(new byte[] { 1, 2, 3 }, "ICON_ACH_7", ".png");
        // The path is built by plain concatenation, so the existence check passes only if
        // getInternalPath ends in a separator.
        string path = files.getInternalPath() + "ICON_ACH_7.png";
        Assert.True(files.isFileExist(path));
        Assert.Equal(new byte[] { 1, 2, 3 }, files.getFileData(path));
    }

    [Fact]
    public void TheChosenPetIsTheCurrentOneAgainAfterALoadThoughItIsTheNewest()
    {
        TestWorld.Boot();
        var data = PlayerDataManager.Instance;
        data.createNewData();
        data.PlayerData.createNewPetData(201);
        // The pet created last, with PID 203, is made current; after a fresh parse the current ID
        // is 2, that pet's UID.
        data.PlayerData.CurrentPetID = data.PlayerData.createNewPetData(203).UID;
        var loaded = new PlayerData();
        loaded.parse(data.PlayerData.ToJSONString());
        Assert.Equal(2, loaded.CurrentPetID);
    }

    [Fact]
    public void UnixTimesAreUtcSecondsKeptToTheTick()
    {
        // The whole seconds give the UTC time asserted below, and the .25 fraction adds 250 ms.
        var fix = new MutableLocationInfo(1577880000.25, 1f, 2f, 0f, 0f, 0f);
        Assert.Equal(new DateTime(2020, 1, 1, 12, 0, 0, 250, DateTimeKind.Utc), fix.time);
        // Setting a local time still yields the same Unix seconds, so the conversion goes through
        // UTC.
        fix.time = new DateTime(2020, 1, 1, 12, 0, 0, DateTimeKind.Utc).ToLocalTime();
        Assert.Equal(1577880000.0, fix.timestamp);
        Assert.Equal(1577880000L, DateTimeHelper.ToUnixTime(fix.time));
        // 1e-7 s is exactly one 100 ns tick.
        Assert.Equal(1L, TimeSpanAccurate.FromSecond(1e-7).Ticks);
        // 1.5 minutes times 60 gives 90 seconds.
        Assert.Equal(90f, TimeSpanAccurate.FromMinute(1.5f).ToAccurateMinuteF() * 60f);
    }

    [Fact]
    public void LevelSearchTakesTheLastLevelNotAboveTheExperience()
    {
        var levels = new List<int>();
        Helper.AllocateAndAssign(levels, 1, 0);
        Helper.AllocateAndAssign(levels, 2, 100);
        Helper.AllocateAndAssign(levels, 3, 300);
        var method = BinarySearchMethod.FloorClosest | BinarySearchMethod.LastExact;
        // This search takes the last index whose value is not above the experience. For example,
        // 99 gives index 1 (value 0), 100 and 299 give 2, and 5000 gives 3.
        Assert.Equal(new[] { 1, 1, 2, 2, 3 }, new[] { 0, 99, 100, 299, 5000 }.Select(xp => levels.BinarySearchIndex(xp, method, 0, -1, null)).ToArray());
        // An experience below every level gives -1.
        Assert.Equal(-1, levels.BinarySearchIndex(-5, method));
        // With no method flags a miss gives the complement of the insertion point: 50 falls before
        // index 2, so the result is ~2 (-3).
        Assert.Equal(~2, levels.BinarySearchIndex(50, 0));
    }

    [Fact]
    public void SaveDataArraysAndMapsReadAsChildren()
    {
        JsonData root = JsonMapper.ToObject("{\"vip_order\":[3,1],\"fragments\":{\"105\":[\"x\",\"y\"]}}");
        Assert.Equal(new[] { 3, 1 }, root.GetChild("vip_order").GetChilds().Select(c => c.AsInt32()).ToArray());
        Assert.Equal(1, root.GetChild("vip_order").GetChild(1).AsInt32());
        // An index past the end gives null.
        Assert.Null(root.GetChild("vip_order").GetChild(2));
        // Chaining GetChild from a missing key does not throw, and AsInt32 falls back to -1.
        Assert.Equal(-1, root.GetChild("none").GetChild("deeper").AsInt32(-1));
        IJsonWrapper fragments;
        Assert.True(root.TryGetChild("fragments", out fragments));
        // Single holds because the map has exactly one key.
        var pair = fragments.GetChildsKeyValuePair().Single();
        Assert.Equal("105", pair.Key);
        Assert.Equal(new[] { "x", "y" }, pair.Value.GetChilds().Select(c => c.AsString()).ToArray());
        Assert.False(root.TryGetChild("quest", out fragments));
    }
}
