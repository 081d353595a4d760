using System.IO;
using UnityEngine;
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
        Assert.Null(HUDController.Instance.findHUD<AssetDownloadHUD>());
    }
}
