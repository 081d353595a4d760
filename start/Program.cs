// The start: the host's part that Unity's player does. It loads the boot scene through the scene
// table, runs the player loop and feeds the typed commands, one a line, from a file or standard input.
// Setting UNITY_SCENE_OVERRIDE names more tables (separated by ';') whose scenes replace those of the same name, e.g. a
// Boot with other values. Setting UNITY_START_SCENE ("NAME" or "NAME {json}") names a scene that is played on its own,
// in place of the boot scene: the game's scene switcher opens it with that scene data, as the screen before it would.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using UnityEngine.StandIn;

static class Program
{
    static int Main(string[] args)
    {
        string table = Environment.GetEnvironmentVariable("UNITY_SCENE_TABLE");
        Scenes.LoadTable(string.IsNullOrEmpty(table) ? Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "scenes.txt") : table);
        Commands.OpenHuds = () => UnityEngine.Object.FindObjectsOfType<HUD>().Select(h => h.GetType().Name);
        string start = Environment.GetEnvironmentVariable("UNITY_START_SCENE");
        if (string.IsNullOrEmpty(start))
            UnityEngine.SceneManagement.SceneManager.LoadScene(0);
        // The boot scene is queued by name, so an override's scene of that name is the one built.
        foreach (var file in (Environment.GetEnvironmentVariable("UNITY_SCENE_OVERRIDE") ?? "").Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
            Scenes.LoadTable(file);
        if (!string.IsNullOrEmpty(start))
        {
            int brace = start.IndexOf('{');
            SceneManager.Instance.replaceScene((brace < 0 ? start : start.Substring(0, brace)).Trim(),
                brace < 0 ? null : JsonConvert.DeserializeObject<Dictionary<string, object>>(start.Substring(brace)));
        }
        Player.RunFrame();

        var input = args.Length > 0 ? new StreamReader(args[0]) : Console.In;
        bool ok = true;
        for (string line; !Player.QuitRequested && (line = input.ReadLine()) != null;)
            ok &= Commands.Execute(line);
        Commands.Execute("show");
        return ok ? 0 : 1;
    }
}
