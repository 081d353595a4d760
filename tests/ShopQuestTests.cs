/*
 * Drives the farm scene as a player would, sending "tap", "drag" and "type" command strings and
 * then running game time so the UI can settle. EnterFarm boots the shared world, loads the scene
 * table and the needed bundles, creates a new player with one pet, and waits for farm mode before
 * closing the first tutorial. The tests then read coins, items, quests and trophies straight from
 * the singletons. QuestManager and AchievementController state outlives each test, so tests that
 * change it restore it in finally blocks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Donku.Quest.Controller;
using Donku.Quest.Model;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

// The farm's shop, quests, trophies, tutorials and home menu, tapped through the typed commands on the farm
// that the scene table opens.
public class ShopQuestTests
{
    // A new player with a baby pet on the farm, the first visit's status tutorial closed.
    PlayerData EnterFarm()
    {
        // The scene table and bundles must be ready before the scene change; the wait below stops
        // once the tutorial prefab can be fetched, or after 1000 frames.
        TestWorld.Boot();
        TestWorld.UseSceneTable();
        TestWorld.LoadBundles("farm", "pet_212", "tutorial_loading");
        TestWorld.RunUntil(() => AAssetBundleController.Instance.GetBundleAsset<GameObject>("tutorial_loading", "status") != null);
        PlayerDataManager.Instance.createNewData();
        PlayerDataManager.Instance.PlayerData.createNewPetData(212);
        SceneManager.Instance.replaceScene("MainGameScene");
        // The farm is ready only once GameWorld exists and has switched to farm mode.
        TestWorld.RunUntil(() => GameWorld.Instance != null && GameWorld.Instance.CurGameMode == GameWorld.GameMode.kGameModeFarm);
        Player.RunSeconds(1f);
        Commands.Execute("tap TutorialHUD/Bg/Container/BtnClose");
        Player.RunSeconds(1.5f);
        return PlayerDataManager.Instance.PlayerData;
    }

    static void Tap(string name, float seconds = 1.5f)
    {
        // The target's name is the assertion message, so a failed tap reports what it missed; the
        // following run lets animations and scene loads finish.
        Assert.True(Commands.Execute("tap " + name), name);
        Player.RunSeconds(seconds);
    }

    // The trophy list's cell whose title starts so, by its place among the cells.
    static string Trophy(string title)
    {
        // Cells are ordered by sibling index to match their on-screen order. 1 + FindIndex turns
        // that place into the 1-based "#n" clone suffix, so a title that is not found gives "#0".
        var cells = UnityEngine.Object.FindObjectsOfType<AchievementItemGrid>().OrderBy(c => c.transform.GetSiblingIndex()).ToList();
        return "AcheivementGrid(Clone)#" + (1 + cells.FindIndex(c => c.GetComponentsInChildren<UnityEngine.UI.Text>().Any(t => t.text.StartsWith(title))));
    }

    static DonkuQuest Quest(int id) { return QuestManager.Instance.allQuest()[id]; }

    static string Shown(string path) { return GameObject.Find(path).GetComponent<UnityEngine.UI.Text>().text; }

    // The egg shop's slot picked and bought, the egg warmed by rubbing until it hatches, the pet named; back on the farm.
    static void BuyAndHatch(int slot, string name)
    {
        Tap("eggPos" + slot + "/egg/oneEgg/eggshell", 0.5f);
        Tap("btnBuy", 0.5f);
        Tap("BtnYes");
        TestWorld.RunUntil(() => Player.ActiveSceneName == "EggScene");
        // Four back-and-forth drags between the same two screen points rub the egg; each command
        // must be accepted.
        for (int i = 0; i < 4; i++)
            Assert.True(Commands.Execute("drag 100 600 700 700 1") && Commands.Execute("drag 700 700 100 600 1"));
        TestWorld.RunUntil(() => GameObject.Find("RenameHUD/Bg/InputField") != null);
        Assert.True(Commands.Execute("type RenameHUD/Bg/InputField " + name));
        Tap("RenameHUD/Bg/BtnNext");
        TestWorld.RunUntil(() => Player.ActiveSceneName == "MainGameScene");
        Player.RunSeconds(2f);
    }

    /// <summary>
    /// Clears the claim and the first condition's progress and start time, so later tests find
    /// quest 1 unclaimed.
    /// </summary>
    static void Reset(DonkuQuest q)
    {
        q.IsClaimed = false;
        q.GetCondition(0).IsDone = false;
        q.GetCondition(0).CurDoneTime = 0;
        q.GetCondition(0).LastStartTime = 0;
    }

    [Fact]
    public void AShopCellPaysItsCoinsForFiveOfTheFood()
    {
        var player = EnterFarm();
        Tap("BtnShop/Shop");
        Tap("TgDecor");
        Tap("ShopItemGrid(Clone)#1");
        // Coins start at 5000, so the first decor cell costs 10 and gives 5 of item 40.
        Assert.Equal(4990, player.Money);
        Assert.Equal(5, PlayerInventory.Instance.GetItemCount(40));
    }

    [Fact]
    public void TheWaterShortagesShopListsItsFiveItemsSellsWaterAndCloses()
    {
        var player = EnterFarm();
        // The notice is raised directly; BtnYes opens the shop, and buying the first item costs 50
        // coins, adds one extra water and closes the shop.
        NotificationHelper.Instance.notice("Event/WaterNotEnoughEvent");
        Tap("BtnYes");
        Assert.Equal(5, UnityEngine.Object.FindObjectsOfType<ShopGridViewItem>().Length);
        Tap("ShopItemGrid(Clone)#1");
        Assert.Equal(4950, player.Money);
        Assert.Equal(1, player.ExtraWater);
        Assert.Null(HUDController.Instance.findHUD<ShopHUD>());
    }

    [Fact]
    public void TwoEggsBoughtInTurnHatchOntoTheFarmAndAnEggDearerThanTheCoinsIsRefused()
    {
        var player = EnterFarm();
        TestWorld.LoadBundles("pet_101", "pet_206", "pet_201");
        // With 1700 coins, the egg in slot 1 costs 1200, leaving 500. Slot 0 costs more than 500
        // and is refused, and slot 5 takes the remaining 500, leaving 0.
        player.Money = 1700;
        SceneManager.Instance.replaceScene("EggShop");
        Player.RunSeconds(1f);
        Assert.Equal("$ 1200", Shown("cost1"));
        BuyAndHatch(1, "Pico");
        Assert.Equal(500, player.Money);
        SceneManager.Instance.replaceScene("EggShop");
        Player.RunSeconds(1f);
        Tap("eggPos0/egg/oneEgg/eggshell", 0.5f);
        Tap("btnBuy", 0.5f);
        Tap("BtnYes");
        Assert.Equal("Not enough coins. Get more?", Shown("DonkuHUD/Bg/ContentContainer/Container/Text"));
        Tap("BtnNo");
        BuyAndHatch(5, "Kiki");
        Assert.Equal(0, player.Money);
        // Skip(1) drops the pet from EnterFarm; adding "" turns a null alias into an empty string.
        // Names typed in lower case are stored upper case.
        Assert.Equal(new[] { "PICO", "KIKI" }, player.PetList.Skip(1).Select(p => p.Alias + "").ToArray());
        Assert.Equal(new[] { 206, 201 }, player.PetList.Skip(1).Select(p => p.PID).ToArray());
        // Three switch buttons: the first pet plus the two hatched ones.
        Assert.Equal(3, UnityEngine.Object.FindObjectsOfType<UnityEngine.UI.Button>().Count(b => b.name == "donkuSwitchButtonPrefab(Clone)"));
    }

    [Fact]
    public void TheFirstQuestIsDoneByFeedingMilkAndItsClaimPaysAndOffersTheNext()
    {
        var player = EnterFarm();
        try
        {
            Tap("McStatus/btnQuest");
            // The quest condition is met by calling the check directly with the current pet and
            // item 76, not by feeding through the UI.
            QuestManager.Instance.checkQuestCondition(1, player.CurrentPetID, 76);
            Player.RunSeconds(1f);
            Tap("DonkuMissionHUD/Bg/Container/btnClaim");
            // The claim pays 50 coins on top of the starting 5000.
            Assert.Equal(5050, player.Money);
            Assert.True(Quest(1).IsClaimed);
            Tap("McStatus/btnQuest");
            Assert.Equal("Pet your pet.", GameObject.Find("DonkuMissionHUD/Bg/Container/Mission/Text").GetComponent<UnityEngine.UI.Text>().text);
        }
        finally
        {
            Reset(Quest(1));
        }
    }

    [Fact]
    public void ADailyTrophyFilledByMealsIsClaimedOnceFromTheHomeMenusTrophyList()
    {
        var player = EnterFarm();
        var hungry = AchievementController.Instance.GetAll().First(a => a.Data.Id == 1);
        try
        {
            // At most ten meals, stopping as soon as the trophy is done, so a trophy that never
            // fills cannot loop forever.
            for (int i = 0; i < 10 && !hungry.IsDone; i++)
                AchievementController.Instance.DoAcheivement(1, 0, 76, 1f);
            Tap("BtnMenu");
            Tap("BtnAchieve");
            Tap(Trophy("FARMER"));
            // Tapping FARMER pays nothing; HUNGRY PETS then pays 10.
            Assert.Equal(5000, player.Money);
            Tap(Trophy("HUNGRY PETS"));
            Assert.Equal(5010, player.Money);
            Assert.True(hungry.IsGet);
        }
        finally
        {
            hungry.Reset();
        }
    }

    [Fact]
    public void ATrophyFinishedOnAnEarlierDayStartsOverWhenLoaded()
    {
        TestWorld.Boot();
        var hungry = AchievementController.Instance.GetAll().First(a => a.Data.Id == 1);
        var now = DateTimeHelper.ToUnixTime(System.DateTime.UtcNow);
        AchievementController.Instance.SetData(1, 3, true, true, now);
        Assert.True(hungry.IsGet);
        // A done time 86400 s (one day) earlier makes the trophy start over: not got, not done and
        // a done time of 0.
        AchievementController.Instance.SetData(1, 3, true, true, now - 86400);
        Assert.False(hungry.IsGet || hungry.IsDone);
        Assert.Equal(0, hungry.DoneTime);
        // A saved trophy that is not registered (today) is skipped, and trophies still count.
        AchievementController.Instance.SetData(9999, 1, false, false, now);
        Assert.DoesNotContain(null, AchievementController.Instance.GetAll());
        AchievementController.Instance.DoAcheivement(1, 0, 76, 1f);
        hungry.Reset();
    }

    [Fact]
    public void TheHelpInTheSettingsReplaysEveryTutorialPageByPageWithItsTitleAndText()
    {
        EnterFarm();
        Tap("BtnMenu");
        Tap("BtnSetting");
        Tap("BtnHelp", 2f);
        var title = GameObject.Find("TutorialHUD/Bg/Container/txtTitle").GetComponent<UnityEngine.UI.Text>();
        Assert.Equal("FARMING", title.text);
        Assert.StartsWith("Tap a farm plot", GameObject.Find("containner/grow_harvest(Clone)/Text").GetComponent<UnityEngine.UI.Text>().text);
        Tap("TutorialHUD/Bg/Container/BtnNextPage");
        Assert.Equal("CRYSTALS", title.text);
        Tap("TutorialHUD/Bg/Container/BtnPrePage");
        Assert.Equal("FARMING", title.text);
    }

    [Fact]
    public void AClaimedQuestStaysClaimedThroughASaveAndALoadAndKeepsItsStartTime()
    {
        TestWorld.Boot();
        PlayerDataManager.Instance.createNewData();
        // pending is the manager's own dictionary; each value list is copied so that finally can
        // put back exactly what was there.
        var pending = QuestManager.Instance.allPendingQuest();
        var before = pending.ToDictionary(p => p.Key, p => p.Value.ToList());
        try
        {
            Quest(1).IsClaimed = Quest(1).GetCondition(0).IsDone = true;
            Quest(1).GetCondition(0).LastStartTime = 1700000000;
            // The save is taken while quest 1 is claimed and then reset. The assertions expect
            // parsing into a fresh PlayerData to restore the flag and start time in the shared
            // QuestManager.
            var saved = PlayerDataManager.Instance.PlayerData.ToJSONString();
            Reset(Quest(1));
            new PlayerData().parse(saved);
            Assert.True(Quest(1).IsClaimed);
            Assert.Equal(1700000000, Quest(1).GetCondition(0).LastStartTime);
            // Quest 11 was never claimed, so only the saved claim comes back.
            Assert.False(Quest(11).IsClaimed);
        }
        finally
        {
            Reset(Quest(1));
            pending.Clear();
            foreach (var p in before)
                pending[p.Key] = p.Value;
        }
    }

    [Fact]
    public void APetsFirstAskForAQuestGetsTheQuestItIsGiven()
    {
        TestWorld.Boot();
        try
        {
            // The first request for pet 99 creates its quest entry, and the second returns the
            // same object.
            var first = QuestManager.Instance.getCurrentQuest(99);
            Assert.NotNull(first);
            Assert.Same(first, QuestManager.Instance.getCurrentQuest(99));
        }
        finally
        {
            // Removes the entry the request added, so later tests do not see a quest for pet 99.
            QuestManager.Instance.allPendingQuest().Remove(99);
        }
    }
}
