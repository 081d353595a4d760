using System;
using System.Linq;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

// The farm's facilities from the farm bundle, used with typed commands as a player does: fishing.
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
            Assert.True(Commands.Execute("tap building_35(Clone)"));
            TestWorld.RunUntil(() => GameWorld.Instance.Pet.DisplayNew.State == DonkuCommonBehavior.BehaviorState.FISHING_IDLE);
            Assert.Equal(GameWorld.GameMode.kGameModeFishing, GameWorld.Instance.CurGameMode);
            // The bite and the pull are timed on the device's clock.
            var pond = UnityEngine.Object.FindObjectOfType<FishHandler>();
            for (var end = DateTime.UtcNow.AddSeconds(5); pond.itemSpriteRenderer.sprite == null && DateTime.UtcNow < end;)
                Player.RunFrame();
            var caught = StaticDataManager.Instance.GetAllFishItem().First(f => McUtils.GetItemSpriteName(f.itemId) == pond.itemSpriteRenderer.sprite.name).itemId;
            Assert.Equal(caught == 82 ? money + 1 : money, PlayerDataManager.Instance.PlayerData.Money);
            Assert.Equal(caught == 82 || caught == 118 ? 0 : 1, PlayerInventory.Instance.GetItemCount(caught));
            Assert.True(Commands.Execute("tap FishLayer(Clone)/BtnBack"));
            Assert.Equal(GameWorld.GameMode.kGameModeFarm, GameWorld.Instance.CurGameMode);
        }
        finally
        {
            GDSetting.datas["FISHING_TIME_MIN"] = wait[0];
            GDSetting.datas["FISHING_TIME_MAX"] = wait[1];
        }
    }
}
