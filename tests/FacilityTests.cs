/*
 * Exercises the farm's facilities the way a player does: each test starts from CareTests.Farm,
 * places or taps a facility with typed commands, runs frames, and checks the pet's stats, the
 * money, the inventory or the active scene. Facilities are placed with farm.Create, and their
 * scene objects are tapped by names such as building_35(Clone). The fishing test changes the
 * shared GDSetting.datas table and puts the values back in a finally block, so later tests see the
 * defaults. EnterDormitory places the dormitory only if the farm lacks it, so a test can enter
 * twice.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

// The farm's facilities from the farm bundle, used with typed commands as a player does: fishing, exercise, the gym,
// the dormitory's rooms, the castle's gate; the farm camera they are tapped through.
public class FacilityTests
{
    [Fact]
    public void ThePetFishesAtThePondAndTheCatchIsKept()
    {
        var pet = CareTests.Farm(212);
        // The fishing wait bounds are saved first, because the table is static and outlives this
        // test.
        var wait = new[] { GDSetting.datas["FISHING_TIME_MIN"], GDSetting.datas["FISHING_TIME_MAX"] };
        // A zero wait makes the bite come at once, but it is still measured on the wall clock,
        // hence the timed loop below.
        GDSetting.datas["FISHING_TIME_MIN"] = GDSetting.datas["FISHING_TIME_MAX"] = 0;
        try
        {
            var money = PlayerDataManager.Instance.PlayerData.Money;
            GameWorld.Instance.farm.Create(35, 7, 8, 0);
            Assert.True(Commands.Execute("tap building_35(Clone)"), "tap building_35(Clone)");
            TestWorld.RunUntil(() => GameWorld.Instance.Pet.DisplayNew.State == DonkuCommonBehavior.BehaviorState.FISHING_IDLE);
            Assert.Equal(GameWorld.GameMode.kGameModeFishing, GameWorld.Instance.CurGameMode);
            // The bite and the pull are timed on the device's clock.
            var pond = UnityEngine.Object.FindObjectOfType<FishHandler>();
            // Frames run for up to five seconds of real time, until the pond shows the sprite of a
            // catch; if none appears, the lookup below throws and the test fails.
            for (var end = DateTime.UtcNow.AddSeconds(5); pond.itemSpriteRenderer.sprite == null && DateTime.UtcNow < end;)
                Player.RunFrame();
            // The catch is identified by matching the shown sprite's name against every fish
            // item's sprite name.
            var caught = StaticDataManager.Instance.GetAllFishItem().First(f => McUtils.GetItemSpriteName(f.itemId) == pond.itemSpriteRenderer.sprite.name).itemId;
            // Item 82 is expected to add one coin; any other catch leaves the money unchanged.
            Assert.Equal(caught == 82 ? money + 1 : money, PlayerDataManager.Instance.PlayerData.Money);
            // Items 82 and 118 are expected not to enter the inventory, and any other catch adds
            // one.
            Assert.Equal(caught == 82 || caught == 118 ? 0 : 1, PlayerInventory.Instance.GetItemCount(caught));
            Assert.True(Commands.Execute("tap FishLayer(Clone)/BtnBack"), "tap FishLayer(Clone)/BtnBack");
            Assert.Equal(GameWorld.GameMode.kGameModeFarm, GameWorld.Instance.CurGameMode);
        }
        finally
        {
            GDSetting.datas["FISHING_TIME_MIN"] = wait[0];
            GDSetting.datas["FISHING_TIME_MAX"] = wait[1];
        }
    }

    [Fact]
    public void ATrampolineExerciseQueuedFromItsHudEndsWithTheStatsChanged()
    {
        var pet = CareTests.Farm(212);
        GameWorld.Instance.farm.Create(30, 7, 8, 0);
        Assert.True(Commands.Execute("tap building_30(Clone)"), "tap building_30(Clone)");
        Assert.Equal("Trampoline", UnityEngine.Object.FindObjectOfType<DonkuQueueHUD>().GetComp<UnityEngine.UI.Text>("Bg/Container/txtTitle").text);
        Player.RunSeconds(1f);
        // Tapping the empty first slot queues the pet for the trampoline; the pet then walks to
        // the facility.
        Assert.True(Commands.Execute("tap Queue0/Empty"), "tap Queue0/Empty");
        TestWorld.RunUntil(() => GameWorld.Instance.Pet.DisplayNew.State == DonkuCommonBehavior.BehaviorState.IN_FRONT_OF_FACILITY);
        Assert.Equal(30, pet.ExerciseId);
        Assert.True(pet.EndExerciseTime > 0);
        // The queue HUD shows the facility in use by the pet.
        Assert.True(Commands.Execute("tap building_30(Clone)"), "tap building_30(Clone)");
        Assert.Equal(pet.Alias, GameObject.Find("Queue0/content/iconBg/Text").GetComponent<UnityEngine.UI.Text>().text);
        Assert.True(Commands.Execute("tap DonkuQueueHUD/Bg/Container/BtnClose"), "tap DonkuQueueHUD/Bg/Container/BtnClose");
        Player.RunSeconds(1f);
        // The player comes back after the exercise's end and touches the farm.
        pet.EndExerciseTimeStamp -= 3600;
        Assert.True(Commands.Execute("touch 360 1000"), "touch 360 1000");
        Assert.True(pet.ExerciseId <= 0);
        // The finished trampoline exercise gives at least 2 agility and 8 XP.
        Assert.True(pet.Agility >= 2 && pet.XP >= 8);
        // The rewards drop on the screen and fly to their buttons.
        Assert.NotEmpty(UnityEngine.Object.FindObjectsOfType<DroppedItem2D>());
        // Four seconds give the dropped rewards time to fly to their buttons and disappear.
        Player.RunSeconds(4f);
        Assert.Empty(UnityEngine.Object.FindObjectsOfType<DroppedItem2D>());
    }

    [Fact]
    public void AMachineTappedInTheGymExercisesThePetUntilAReducerEndsIt()
    {
        var pet = CareTests.Farm(212);
        var data = PlayerDataManager.Instance.PlayerData;
        GameWorld.Instance.farm.Create(901, 3, 6, 0);
        Assert.True(Commands.Execute("tap building_901(Clone)"), "tap building_901(Clone)");
        Player.RunSeconds(2f);
        Assert.Equal("GymRoomScene", Player.ActiveSceneName);
        Assert.Equal("$ 100", GameObject.Find("GymRoomScene/Low/Text").GetComponent<UnityEngine.UI.Text>().text);
        // The gym mission's target is drawn with the weekday as its seed.
        var target = ((DailyAchievement)AchievementController.Instance.FilterAchievement(AchievementController.AchievementCatagory.kAchCatagoryGYM)[0]).RandomDoneTime;
        Assert.Equal("0 / " + target, GameObject.Find("Condition/Right/Mission1").GetComponent<UnityEngine.UI.Text>().text);
        Assert.True(Commands.Execute("tap Facilities/RunningMachine"), "tap Facilities/RunningMachine");
        Assert.Equal(31, pet.ExerciseId);
        Assert.StartsWith("00:09:", GameObject.Find("Facilities/RunningMachine/timeLeftDisplay").GetComponent<TextMesh>().text);
        // $250 with 200 coins is refused.
        data.Money = 200;
        Assert.True(Commands.Execute("tap Middle") && Commands.Execute("tap BtnYes"));
        Assert.Equal(200, data.Money);
        Assert.Equal(31, pet.ExerciseId);
        // The refusal leaves HUDs open that would otherwise catch the next taps.
        TestWorld.CloseHuds();
        // $100 takes the 10 minutes off: the exercise ends with its rewards.
        Assert.True(Commands.Execute("tap Low") && Commands.Execute("tap BtnYes"));
        Assert.True(pet.ExerciseId <= 0);
        // Paying $100 leaves 100 coins, and the exercise's reward is expected to bring that to
        // between 105 and 110.
        Assert.InRange(data.Money, 105, 110);
        Assert.Equal(8, pet.XP);
        Assert.Equal("1 / " + target, GameObject.Find("Condition/Right/Mission1").GetComponent<UnityEngine.UI.Text>().text);
        Assert.True(Commands.Execute("tap backButton"), "tap backButton");
        Player.RunSeconds(3f);
        Assert.Equal("MainGameScene", Player.ActiveSceneName);
        // The pet data the farm shows after returning is the same object the test holds.
        Assert.Same(pet, GameWorld.Instance.Pet.PetData);
    }

    [Fact]
    public void ATouchOnTheFarmKeepsTheCameraAtItsStartView()
    {
        CareTests.Farm(212);
        Player.RunSeconds(2f);
        var camera = GameWorld.Instance.mainCamera.transform;
        var start = camera.position;
        Assert.True(Commands.Execute("touch 360 1000"), "touch 360 1000");
        Player.RunSeconds(2f);
        // The camera may drift by at most 0.1 units after the touch.
        Assert.InRange(Vector3.Distance(start, camera.position), 0f, 0.1f);
    }

    // A dormitory bought and placed as the shop does, and entered from the farm.
    static void EnterDormitory()
    {
        var farm = GameWorld.Instance.farm;
        // Placing only when facility 904 is absent keeps a second call in the same test from
        // adding another dormitory.
        if (!farm.hasFacility(904))
        {
            // The order follows the shop: create the selected instance, set its cell, apply the
            // placement, then clear the selection.
            farm.Create(904);
            farm.SelectedInstance.SetPosition(3, 6);
            farm.Apply(true);
            farm.SelectItem(-1);
        }
        Assert.True(Commands.Execute("tap building_904(Clone)"), "tap building_904(Clone)");
        Player.RunSeconds(2f);
        Assert.Equal("VIPRoom", Player.ActiveSceneName);
    }

    [Fact]
    public void APetStoredInTheDormitoryIsSeenInItsRoomAndBroughtOutAgain()
    {
        var momo = CareTests.Farm(212);
        // A second pet is needed, so that storing the first still leaves an active pet.
        var lulu = PlayerDataManager.Instance.PlayerData.createNewPetData(203);
        lulu.Alias = "LULU";
        EnterDormitory();
        Assert.True(Commands.Execute("tap BtnEnter"));
        Assert.True(Commands.Execute("tap BtnYes"));
        Player.RunSeconds(2f);
        Assert.Equal("MainGameScene", Player.ActiveSceneName);
        Assert.False(momo.IsActive);
        Assert.Same(lulu, PlayerDataManager.Instance.PlayerData.CurrentPet);

        EnterDormitory();
        Assert.Equal(momo.Alias, GameObject.Find("Slot1/Bed(Clone)/Name").GetComponent<TextMesh>().text);
        // The stored pet's object is the first child of its bed's locator; its name is read, not
        // fixed, and used for the tap.
        var stored = GameObject.Find("Slot1/Bed(Clone)/Locator").transform.GetChild(0).gameObject;
        Assert.True(Commands.Execute("tap " + stored.name));
        // After this answer, both pets are expected to be active again.
        Assert.True(Commands.Execute("tap BtnNo"));
        Player.RunSeconds(2f);
        Assert.True(momo.IsActive && lulu.IsActive);
    }

    [Fact]
    public void TheLastActivePetCannotBeStored()
    {
        // With a single pet, storing it is refused with alert 145.
        var momo = CareTests.Farm(212);
        EnterDormitory();
        Assert.True(Commands.Execute("tap BtnEnter"));
        Assert.Equal(LanguageMgr.getText("common/alert/145"), GameObject.Find("DonkuHUD/Bg/ContentContainer/Container/Text").GetComponent<UnityEngine.UI.Text>().text);
        Assert.True(Commands.Execute("tap BtnConfirm"));
        Assert.True(Commands.Execute("tap BtnBack"));
        Player.RunSeconds(2f);
        Assert.True(momo.IsActive);
    }

    static string Text(string path)
    {
        return GameObject.Find(path).GetComponent<UnityEngine.UI.Text>().text;
    }

    [Fact]
    public void TheCastleShowsTheFarmsProgressAndItsLandButtonSellsTheNextExtension()
    {
        // The land bar counts twelve regions: 25% means three are held, and buying extension 804
        // makes four, or 33%.
        CareTests.Farm(212);
        Assert.True(Commands.Execute("tap Castle"));
        Assert.Equal("Land", Text("Progress/LandExtended/Title"));
        Assert.Equal("25%", Text("Progress/LandExtended/Text"));
        Assert.Equal("1/2", Text("Progress/Require2/Text"));
        Assert.True(Commands.Execute("tap LandExtended/Button"));
        Player.RunSeconds(1f);
        Assert.True(Commands.Execute("tap ShopItemGrid(Clone)"));
        Player.RunSeconds(1f);
        Assert.True(GameWorld.Instance.farm.HasItem(804));
        Assert.True(Commands.Execute("tap Castle"));
        Assert.Equal("33%", Text("Progress/LandExtended/Text"));
        Assert.True(Commands.Execute("tap CastleHUD/Bg/Container/BtnClose"));
    }

    [Fact]
    public void TheLandBarCountsTwelveRegionsAndTheGateOpensWithAllOfThemAndTheCrystals()
    {
        CareTests.Farm(212);
        // Extensions 804 to 811 bring the count to eleven of twelve, shown as 92%.
        for (int id = 804; id <= 811; id++)
            GameWorld.Instance.farm.Create(id);
        Assert.True(Commands.Execute("tap Castle"));
        Assert.Equal("92%", Text("Progress/LandExtended/Text"));
        Assert.True(Commands.Execute("tap CastleHUD/Bg/Container/BtnClose"));
        Player.RunSeconds(1f);
        // Extension 812 completes the twelve regions, and the loop below adds 101 of each item
        // from 105 to 111.
        GameWorld.Instance.farm.Create(812);
        for (int id = 105; id <= 111; id++)
            PlayerInventory.Instance.AddItem(id, 101);
        Player.RunSeconds(1f);
        Assert.True(Commands.Execute("tap Castle"));
        // With the land complete and the crystals held, the castle opens its gate screen, which
        // names the current pet.
        Assert.Equal(PlayerDataManager.Instance.PlayerData.CurrentPet.Alias, Text("CharAttr/Left/TxtName"));
        Assert.True(Commands.Execute("tap CastleGateOpenHUD/Bg/Container/BtnClose"));
        // The castle now opens its gate; the crystal mine opens the crystals' unlock screen.
        Assert.True(Commands.Execute("tap building_905(Clone)"));
        Player.RunSeconds(2f);
        Assert.Equal("CrystalUnlock", Player.ActiveSceneName);
    }
}
