using System;
using System.Linq;
using Soomla.Store;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

// The game's services as the screens use them: sign-in offline, purchases, the music game.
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
        Assert.False(LoginHandler.onlineMode);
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
        Assert.Equal(gems, PlayerDataManager.Instance.PlayerData.Gems);
        StoreEvents.OnMarketPurchase(new PurchasableVirtualItem { ItemId = iOSAssets.GEM_50 }, string.Empty, null);
        StoreEvents.OnMarketPurchase(new PurchasableVirtualItem { ItemId = iOSAssets.GEM_50 }, string.Empty, null);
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
        scene.checkTouching(note.transform.position, 0, TouchState.StartTouch);
        Assert.Equal(1, MusicGameLogicMgr.Instance.Score);
        Assert.True(LoginHandler.pauseSync);
        TestWorld.RunUntil(() => !MusicGameLogicMgr.Instance.isProcessing());
        Assert.Equal(1, PlayerDataManager.Instance.PlayerData.GetMusicGameData(1).BestScore);
        Assert.False(LoginHandler.pauseSync);
    }
}
