using System;
using System.Linq;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

// The farm's facilities from the farm bundle, used with typed commands as a player does: fishing, exercise, the gym.
public class FacilityTests
{
    [Fact]
    public void ThePetFishesAtThePondAndTheCatchIsKept()
    {
        var pet = CareTests.Farm(212);
        var wait = new[] { GDSetting.datas["FISHING_TIME_MIN"], GDSetting.datas["FISHING_TIME_MAX"] };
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
            for (var end = DateTime.UtcNow.AddSeconds(5); pond.itemSpriteRenderer.sprite == null && DateTime.UtcNow < end;)
                Player.RunFrame();
            var caught = StaticDataManager.Instance.GetAllFishItem().First(f => McUtils.GetItemSpriteName(f.itemId) == pond.itemSpriteRenderer.sprite.name).itemId;
            Assert.Equal(caught == 82 ? money + 1 : money, PlayerDataManager.Instance.PlayerData.Money);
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
        Assert.True(pet.Agility >= 2 && pet.XP >= 8);
        // The rewards drop on the screen and fly to their buttons.
        Assert.NotEmpty(UnityEngine.Object.FindObjectsOfType<DroppedItem2D>());
        Player.RunSeconds(4f);
        Assert.Empty(UnityEngine.Object.FindObjectsOfType<DroppedItem2D>());
    }

    [Fact]
    public void TheGymOpensItsRoomWithTheDailyMissionAndLeavingReturnsToTheFarm()
    {
        CareTests.Farm(212);
        GameWorld.Instance.farm.Create(901, 3, 6, 0);
        Assert.True(Commands.Execute("tap building_901(Clone)"), "tap building_901(Clone)");
        Player.RunSeconds(2f);
        Assert.Equal("GymRoomScene", Player.ActiveSceneName);
        Assert.Equal("$ 100", GameObject.Find("GymRoomScene/Low/Text").GetComponent<UnityEngine.UI.Text>().text);
        Assert.Equal("0 / 1", GameObject.Find("Condition/Right/Mission1").GetComponent<UnityEngine.UI.Text>().text);
        Assert.True(Commands.Execute("tap backButton"), "tap backButton");
        Player.RunSeconds(3f);
        Assert.Equal("MainGameScene", Player.ActiveSceneName);
    }
}
