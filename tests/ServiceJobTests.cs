#if SERVICE_JOB_TESTS // The screens these tests go through need the farm types to compile; enable once they have landed.
using System;
using System.Linq;
using Soomla.Store;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

// The game's services as the screens use them: sign-in offline, purchases, the music game.
public class ServiceJobTests
{
    static bool booted;

    static void Boot()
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
        // As when the boot's asset list has loaded: the app's setup, then the title screen.
        AAssetBundleController.Instance.loadAssetList(string.Empty, string.Empty, true);
        Player.RunSeconds(2.1f);
    }

    static void RunUntil(Func<bool> done)
    {
        for (int i = 0; i < 500 && !done(); i++)
        {
            Player.RunFrame();
            System.Threading.Thread.Sleep(1);
        }
    }

    [Fact]
    public void TitleStartOfflineForAPlayerWithoutAPetAsksForTheProfile()
    {
        Boot();
        PlayerDataManager.Instance.createNewData();
        SceneManager.Instance.replaceScene("MainMenuScene");
        Player.RunSeconds(1f);
        Assert.True(Commands.Execute("tap BtnStartParent"));
        RunUntil(() => HUDController.Instance.findHUD<PlayerProfileHUD>() != null);
        Assert.NotNull(HUDController.Instance.findHUD<PlayerProfileHUD>());
        Assert.False(LoginHandler.onlineMode);
    }

    [Fact]
    public void AGemPackIsGrantedOnlyWhenBillingReportsItPaid()
    {
        Boot();
        PlayerDataManager.Instance.createNewData();
        var shop = (IapHUD)HUDController.Instance.pushHUD("IapHUD", true);
        shop.SetUiMode(IapHUD.UiMode.Gems);
        int gems = PlayerDataManager.Instance.PlayerData.Gems;
        shop.gridViewItemDidClick(null, null, 0, Vector2.zero);
        Player.RunSeconds(1f);
        Assert.True(Commands.Execute("tap BtnYes"));
        Player.RunSeconds(1f);
        Assert.Equal(gems, PlayerDataManager.Instance.PlayerData.Gems);
        StoreEvents.OnMarketPurchase(new PurchasableVirtualItem { ItemId = iOSAssets.GEM_50 }, string.Empty, null);
        StoreEvents.OnMarketPurchase(new PurchasableVirtualItem { ItemId = iOSAssets.GEM_50 }, string.Empty, null);
        Assert.Equal(gems + 50, PlayerDataManager.Instance.PlayerData.Gems);
    }

    [Fact]
    public void AMusicRunScoresThePressedNoteAndRecordsTheBestWhenItEnds()
    {
        Boot();
        PlayerDataManager.Instance.createNewData();
        PlayerDataManager.Instance.PlayerData.createNewPetData(201);
        MiniGameDataMgr.Instance.SelectedSongIdx = 0;
        Scenes.Register("MusicTest", "Piano: PianoScene");
        SceneManager.Instance.replaceScene("MusicTest");
        Player.RunFrame();
        Assert.True(Commands.Execute("tap btnStart"));
        Player.RunSeconds(1.2f);
        var scene = (PianoScene)SceneManager.Instance.getScene();
        var note = scene.GetComponentsInChildren<PianoKeyView>().First();
        scene.checkTouching(note.transform.position, 0, TouchState.StartTouch);
        Assert.Equal(1, MusicGameLogicMgr.Instance.Score);
        Assert.True(LoginHandler.pauseSync);
        RunUntil(() => !MusicGameLogicMgr.Instance.isProcessing());
        Assert.Equal(1, PlayerDataManager.Instance.PlayerData.GetMusicGameData(1).BestScore);
        Assert.False(LoginHandler.pauseSync);
    }
}
#endif
