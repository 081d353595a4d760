using System;
using System.Linq;
using Donku.Quest.Controller;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

// The bedroom scene of the scene table, as the bath quest's GO, the farm's bath and the farm's bedroom open it: the awake current
// pet's bath (scrubbed with typed drags) and the sleeping pets' beds.
public class BedroomTests
{
    // A player with an awake teen (uid 1) and a second pet that the edit sets up, in the bedroom.
    static McPet[] Bedroom(Action<McPet> second)
    {
        TestWorld.Boot();
        TestWorld.UseSceneTable();
        TestWorld.LoadBundles("pet_301", "pet_212");
        PlayerDataManager.Instance.createNewData();
        PlayerDataManager.Instance.PlayerProfile.Name = "Alice";
        var data = PlayerDataManager.Instance.PlayerData;
        var pets = new[] { data.createNewPetData(301), data.createNewPetData(212) };
        second(pets[1]);
        SceneManager.Instance.replaceScene("BedRoomScene");
        Player.RunSeconds(2f);
        return pets;
    }

    [Fact]
    public void TheBathQuestsGoTakesALonePetToTheBathWhereAScrubCleansItAndDoesTheQuest()
    {
        var pet = CareTests.Farm(301, p => p.Hygiene = 30);
        var quests = QuestManager.Instance.allQuest();
        var pending = QuestManager.Instance.allPendingQuest();
        var before = pending.ToDictionary(p => p.Key, p => p.Value.ToList());
        try
        {
            // The compulsory quests before the bath (5) are claimed.
            for (int id = 1; id <= 4; id++)
                quests[id].IsClaimed = quests[id].GetCondition(0).IsDone = true;
            pending.Clear();
            Assert.True(Commands.Execute("tap btnQuest"));
            Player.RunSeconds(1f);
            Assert.True(Commands.Execute("tap FoodBg"));
            TestWorld.RunUntil(() => Player.ActiveSceneName == "BedRoomScene");
            Player.RunSeconds(1f);
            Assert.Equal("BedRoomScene", Player.ActiveSceneName);
            Assert.True(Commands.Execute("drag 200 640 520 640 1"));
            Assert.Equal(100f, pet.Hygiene);
            Assert.True(quests[5].GetCondition(0).IsDone);
        }
        finally
        {
            for (int id = 1; id <= 5; id++)
            {
                quests[id].IsClaimed = quests[id].GetCondition(0).IsDone = false;
                quests[id].GetCondition(0).CurDoneTime = 0;
                quests[id].GetCondition(0).LastStartTime = 0;
            }
            pending.Clear();
            foreach (var p in before)
                pending[p.Key] = p.Value;
        }
    }

    [Fact]
    public void ASleepingPetLiesInABedAndTheRoomClosesWhenItWakes()
    {
        // The sleeper is the current pet, so no pet is in the bath.
        var pets = Bedroom(p => { p.Energy = 30; p.WakeUpTime = 60; PlayerDataManager.Instance.PlayerData.CurrentPetID = p.UID; });
        var bed = GameObject.Find("Beds/Bed1").transform;
        Assert.Equal(1, bed.childCount);
        // The scheduler's minute ticks while the player is away.
        for (int minute = 0; minute < 3000 && pets[1].IsSleeped; minute++)
            pets[1].CalculateGrowth(1f);
        Player.RunSeconds(1f);
        Assert.False(pets[1].IsSleeped);
        Assert.True(pets[1].Energy > 80);
        Assert.Equal("MainGameScene", Player.ActiveSceneName);
    }

    [Fact]
    public void TheFarmsBathWalksThePetToTheBathroom()
    {
        CareTests.Farm(212, p =>
        {
            PlayerDataManager.Instance.PlayerProfile.Name = "Alice";
            var asleep = PlayerDataManager.Instance.PlayerData.createNewPetData(212);
            asleep.IsActive = false;
            asleep.WakeUpTime = 60;
        });
        Assert.True(Commands.Execute("tap building_67(Clone)"));
        Assert.Equal(GameWorld.GameMode.kGameModeBath, GameWorld.Instance.CurGameMode);
        TestWorld.RunUntil(() => Player.ActiveSceneName == "BedRoomScene");
        Assert.Equal("BedRoomScene", Player.ActiveSceneName);
    }
}
