// The start: the host's part that Unity's player does. It loads the boot scene through the scene
// table, runs the player loop and feeds the typed commands, one a line, from a file or standard input.
using System;
using System.IO;
using System.Linq;
using UnityEngine.StandIn;

static class Program
{
    static int Main(string[] args)
    {
        string table = Environment.GetEnvironmentVariable("UNITY_SCENE_TABLE");
        Scenes.LoadTable(string.IsNullOrEmpty(table) ? Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "scenes.txt") : table);
        Commands.OpenHuds = () => UnityEngine.Object.FindObjectsOfType<HUD>().Select(h => h.GetType().Name);
        UnityEngine.SceneManagement.SceneManager.LoadScene(0);
        Player.RunFrame();

        var input = args.Length > 0 ? new StreamReader(args[0]) : Console.In;
        bool ok = true;
        for (string line; !Player.QuitRequested && (line = input.ReadLine()) != null;)
            ok &= Commands.Execute(line);
        Commands.Execute("show");
        return ok ? 0 : 1;
    }
}
