/*
 * Drives the services from the screens: an offline start, a reset against a local folder that
 * serves the API answer, a purchase that waits for the billing report, and a music run from its
 * first note to the stored best score. Static state the services share, such as the host map,
 * onlineMode and restorePlayer, is set back in finally.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using LitJson;
using Soomla.Store;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

// The game's services as the screens use them: sign-in offline, the title's reset online, purchases, the music game.
public class ServiceJobTests
{
    [Fact]
    public void TitleStartOfflineForAPlayerWithoutAPetAsksForTheProfile()
    {
        TestWorld.Boot();
        PlayerDataManager.Instance.createNewData();
        SceneManager.Instance.replaceScene("MainMenuScene");
        Player.RunSeconds(1f);
        Assert.True(Commands.Execute("tap BtnStartParent"));
        TestWorld.RunUntil(() => HUDController.Instance.findHUD<PlayerProfileHUD>() != null);
        Assert.NotNull(HUDController.Instance.findHUD<PlayerProfileHUD>());
        // A player with no pet is asked for a profile without ever going online.
        Assert.False(LoginHandler.onlineMode);
    }

    [Fact]
    public void TitleResetOnlineStartsANewGameThoughTheServerKeepsThePlayer()
    {
        TestWorld.Boot();
        var manager = PlayerDataManager.Instance;
        manager.createNewData();
        manager.PlayerProfile = new PlayerProfile("Alice", 1, 18, 150f, 45f);
        manager.PlayerData.createNewPetData(201);
        manager.save();
        // The API server's answer to the sign-in holds the player's data and profile.
        var server = Path.Combine(Path.GetTempPath(), "api-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(Path.Combine(server, "donku/v1"));
        var answer = new JsonData();
        answer["data"] = manager.PlayerData.ToJSONObject();
        answer["profile"] = manager.PlayerProfile.ToJSONObject();
        File.WriteAllText(Path.Combine(server, "donku/v1/login"), answer.ToJson());
        // The private host map of the web transfer sends requests for a host name to a local
        // folder instead of the network.
        var hosts = (Dictionary<string, string>)typeof(WWW).Assembly.GetType("UnityEngine.WebTransfer").GetField("s_Hosts", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
        hosts["api.example"] = new Uri(server).AbsoluteUri;
        try
        {
            SceneManager.Instance.replaceScene("MainMenuScene");
            Player.RunSeconds(1f);
            Assert.True(Commands.Execute("tap ResetBtn"));
            Player.RunSeconds(0.5f);
            Assert.True(Commands.Execute("tap BtnYes"));
            TestWorld.RunUntil(() => LoginHandler.onlineMode);
            Player.RunSeconds(0.5f);
        }
        finally
        {
            hosts.Remove("api.example");
            // onlineMode is reset through reflection so that later tests start offline.
            typeof(LoginHandler).GetProperty("onlineMode").SetValue(null, false);
            APIManager.getInstance().restorePlayer = true;
        }
        Assert.NotNull(HUDController.Instance.findHUD<PlayerProfileHUD>());
        // The reset opens the profile form and leaves no profile, even though the server's answer
        // held one.
        Assert.False(manager.hasProfile);
    }

    [Fact]
    public void AGemPackIsGrantedOnlyWhenBillingReportsItPaid()
    {
        TestWorld.Boot();
        PlayerDataManager.Instance.createNewData();
        var shop = (IapHUD)HUDController.Instance.pushHUD("IapHUD", true);
        shop.SetUiMode(IapHUD.UiMode.Gems);
        int gems = PlayerDataManager.Instance.PlayerData.Gems;
        shop.gridViewItemDidClick(null, null, 0, Vector2.zero);
        Player.RunSeconds(1f);
        Assert.True(Commands.Execute("tap BtnYes"));
        Player.RunSeconds(1f);
        // Confirming the purchase alone grants nothing, because the gems wait for the billing
        // report.
        Assert.Equal(gems, PlayerDataManager.Instance.PlayerData.Gems);
        StoreEvents.OnMarketPurchase(new PurchasableVirtualItem { ItemId = iOSAssets.GEM_50 }, string.Empty, null);
        StoreEvents.OnMarketPurchase(new PurchasableVirtualItem { ItemId = iOSAssets.GEM_50 }, string.Empty, null);
        // The pack is reported twice, but the total rises by 50 in all, not by 100.
        Assert.Equal(gems + 50, PlayerDataManager.Instance.PlayerData.Gems);
    }

    [Fact]
    public void AMusicRunScoresThePressedNoteAndRecordsTheBestWhenItEnds()
    {
        TestWorld.Boot();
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
        // Pressing the first key at its own position scores 1, and syncing is paused while the
        // game runs.
        scene.checkTouching(note.transform.position, 0, TouchState.StartTouch);
        Assert.Equal(1, MusicGameLogicMgr.Instance.Score);
        Assert.True(LoginHandler.pauseSync);
        TestWorld.RunUntil(() => !MusicGameLogicMgr.Instance.isProcessing());
        // Once the run ends, its score is stored as the best, and syncing resumes.
        Assert.Equal(1, PlayerDataManager.Instance.PlayerData.GetMusicGameData(1).BestScore);
        Assert.False(LoginHandler.pauseSync);
    }
}
