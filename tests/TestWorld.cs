using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using UnityEngine;
using UnityEngine.StandIn;

namespace System.Runtime.CompilerServices
{
    [AttributeUsage(AttributeTargets.Method)] sealed class ModuleInitializerAttribute : Attribute { }
}

// The one world the tests share, booted once the way the boot scene starts the game: offline, from the
// database packaged in Resources and the cached asset list, on to the title screen.
static class TestWorld
{
    // Each run starts on a fresh data folder, as a new install does.
    [System.Runtime.CompilerServices.ModuleInitializer]
    internal static void FreshDataFolder()
    {
        Environment.SetEnvironmentVariable("UNITY_DATA_PATH", Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N")));
    }

    static bool booted;
    // The scene the boot ended on (later tests move on to other scenes).
    public static string BootScene;

    // Each test starts here: once booted, what earlier tests left waiting goes (delayed calls, which outlive
    // their scene and may open another), a scene load they queued ends, and their HUDs go.
    public static void Boot()
    {
        if (booted)
        {
            DG.Tweening.DOTween.Kill(null);
            Player.RunSeconds(0.1f);
            CloseHuds();
            return;
        }
        booted = true;
        Scenes.Register("Boot", "App: McAppController, FensalixLibs, SEManager, BGMManager, McScheduler, QualityMgr, UiParticleMgr");
        Scenes.Register("MainMenuScene", "Title: MainMenuScene");
        AAssetBundleController.Instance.CachedSetting.save("CachedBuildList", "font");
        UnityEngine.SceneManagement.SceneManager.LoadScene("Boot");
        Player.RunSeconds(2.5f);
        BootScene = Player.ActiveSceneName;
    }

    // The repository's folder, found walking up from the tests' folder.
    public static string Repo(string path)
    {
        var d = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);
        while (!File.Exists(Path.Combine(d.FullName, "start/scenes.txt")))
            d = d.Parent;
        return Path.Combine(d.FullName, path);
    }

    // The start's scene table, for tests that open the game's own scenes.
    public static void UseSceneTable()
    {
        Scenes.LoadTable(Repo("start/scenes.txt"));
    }

    // Fetches bundles from the asset host's files, as the boot does from the host.
    public static void LoadBundles(params string[] names)
    {
        AAssetBundleController.Instance.loadAssetList(string.Join("\n", names), new Uri(Repo("stubs/asset-server/Donku/v1.7/android/")).AbsoluteUri, false);
        Player.RunSeconds(0.2f);
    }

    // The HUDs that earlier tests left on screen or waiting go, as they would with their scene.
    public static void CloseHuds()
    {
        foreach (var list in new[] { "alerts", "alertQueue" })
            ((List<HUD>)typeof(HUDController).GetField(list, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(HUDController.Instance)).Clear();
        foreach (var hud in UnityEngine.Object.FindObjectsOfType<HUD>())
            UnityEngine.Object.DestroyImmediate(hud.gameObject);
    }

    // Runs frames until the condition holds (at most 1000).
    public static void RunUntil(Func<bool> done)
    {
        for (int i = 0; i < 1000 && !done(); i++)
            Player.RunFrame();
    }
}
