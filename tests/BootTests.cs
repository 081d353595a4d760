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
        Assert.Equal("MainMenuScene", Player.ActiveSceneName);
        Assert.Null(HUDController.Instance.findHUD<AssetDownloadHUD>());
    }
}
