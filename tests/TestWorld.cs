using UnityEngine;
using UnityEngine.StandIn;

// The one world the tests share: the boot object as the boot scene holds it, set up once the way the boot
// does after its asset list has loaded (McAppController's own setup loads the static data, then the title).
static class TestWorld
{
    static bool booted;

    public static void Boot()
    {
        if (booted)
            return;
        booted = true;
        DBAccess.Instance.updateLocalDB();
        Scenes.Register("MainMenuScene", "Title: MainMenuScene");
        var app = new GameObject("App");
        app.SetActive(false);
        app.AddComponent<FensalixLibs>();
        app.AddComponent<SEManager>();
        app.AddComponent<BGMManager>();
        app.AddComponent<McScheduler>();
        app.AddComponent<McAppController>().enabled = false;
        app.SetActive(true);
        AAssetBundleController.Instance.loadAssetList(string.Empty, string.Empty, true);
        Player.RunSeconds(2.1f);
    }
}
