using System.IO;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

// The boot as McAppController runs it from the boot scene.
public class BootTests
{
    [Fact]
    public void OfflineBootCopiesThePackagedDatabaseUsesTheCachedListAndReachesTheTitle()
    {
        TestWorld.Boot();
        Assert.True(File.Exists(FileUtils.Instance.getInternalPath() + "db.sqlite"));
        Assert.NotNull(StaticDataManager.Instance.GetItemData(40));
        Assert.Equal("MainMenuScene", TestWorld.BootScene);
        // A null result from findHUD means no asset download screen was open when the boot ended.
        Assert.Null(HUDController.Instance.findHUD<AssetDownloadHUD>());
    }
}

// Entering the farm as the game does after the hatch: the scene table's MainGameScene with the farm's and the pet's bundles.
public class FarmEntryTests
{
    [Fact]
    public void ThePetSpawnsOnTheFloorOfAFarmWithItsFacilitiesAndTheWorldLeavesCloseUpForTheFarm()
    {
        TestWorld.Boot();
        TestWorld.UseSceneTable();
        TestWorld.LoadBundles("farm", "pet_212");
        PlayerDataManager.Instance.createNewData();
        PlayerDataManager.Instance.PlayerData.createNewPetData(212);
        SceneManager.Instance.replaceScene("MainGameScene");
        // RunUntil steps frames until the condition holds, and the assert on the next line repeats
        // the condition, so the test fails at this point if the wait ended without farm mode.
        TestWorld.RunUntil(() => GameWorld.Instance != null && GameWorld.Instance.CurGameMode == GameWorld.GameMode.kGameModeFarm);
        Assert.Equal(GameWorld.GameMode.kGameModeFarm, GameWorld.Instance.CurGameMode);
        Assert.Same(Camera.main, GameWorld.Instance.mainCamera);
        Assert.NotNull(GameWorld.Instance.Pet);
        Assert.True(GameWorld.Instance.Pet.GetComponent<DonkuCommonBehavior>().enabled);
        Assert.True(GameWorld.Instance.farm.HasItem(902) && GameWorld.Instance.farm.FindInstance(67).Handler is BathHandler);
        // Two seconds of frames let the spawned pet settle, and its height must then lie within
        // 0.1 of y = 0.
        Player.RunSeconds(2f);
        Assert.InRange(GameWorld.Instance.Pet.transform.position.y, -0.1f, 0.1f);
    }
}
