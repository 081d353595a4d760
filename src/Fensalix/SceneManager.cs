using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// The studio's scene switcher (not Unity's SceneManager). Each replaceScene remembers the scene
/// it leaves, with the data that scene was opened with, so backScene can reopen it the same way.
/// The data reach onSceneLoaded of the FENSALIXScene components on the new scene's root objects,
/// after their Awake and before their Start.
/// </summary>
public class SceneManager
{
    private static SceneManager instance;

    private readonly Stack<KeyValuePair<string, Dictionary<string, object>>> history =
        new Stack<KeyValuePair<string, Dictionary<string, object>>>();
    private string currentScene;
    private Dictionary<string, object> currentData;
    private FENSALIXScene scene;

    public bool FirstGotoFarm { get; set; }

    public static SceneManager Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new SceneManager();
            }
            return instance;
        }
    }

    private SceneManager()
    {
        FirstGotoFarm = true;
        UnityEngine.SceneManagement.SceneManager.sceneLoaded += OnSceneLoaded;
    }

    /// <summary>
    /// The first scene, which was not opened here, is not remembered.
    /// </summary>
    public void replaceScene(string name, Dictionary<string, object> data = null)
    {
        if (currentScene != null)
        {
            history.Push(new KeyValuePair<string, Dictionary<string, object>>(currentScene, currentData));
        }
        load(name, data);
    }

    public void backScene()
    {
        var previous = history.Pop();
        load(previous.Key, previous.Value);
    }

    private void load(string name, Dictionary<string, object> data)
    {
        currentScene = name;
        currentData = data;
        UnityEngine.SceneManagement.SceneManager.LoadScene(name);
    }

    private void OnSceneLoaded(Scene loaded, LoadSceneMode mode)
    {
        scene = null;
        foreach (var root in loaded.GetRootGameObjects())
        {
            foreach (var s in root.GetComponents<FENSALIXScene>())
            {
                if (scene == null)
                {
                    scene = s;
                }
                s.onSceneLoaded(currentData);
            }
        }
    }

    /// <summary>
    /// Before any replaceScene, the name of the scene the game started in.
    /// </summary>
    public string getCurrentScene()
    {
        return currentScene ?? UnityEngine.SceneManagement.SceneManager.GetActiveScene().name;
    }

    public FENSALIXScene getScene()
    {
        return scene;
    }
}
