/*
 * Drives the mini-game scenes through the scene table with typed commands such as tap and touch,
 * and reads the results from player data, the managers' singletons and the text that `show`
 * prints. NewPlayer gives each test fresh player data with pet 201. Open swaps the scene and waits
 * half a second for it to settle. Screen captures what is printed. The last tests call the scoring
 * and prize rules directly on the managers instead of playing through the screens.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using LitJson;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

// The mini-games as the farm's facilities open them, from the scene table, played by typed commands:
// the song select and the music game, tennis against the bot, the Plinko board and the ranking; then
// the rules they score by.
public class MiniGameTests
{
    /// <summary>
    /// Boots the world and replaces the player data, so each test starts with fresh money, XP and
    /// saved scores. The scene table is switched on here, before any Open needs it.
    /// </summary>
    static PlayerData NewPlayer()
    {
        TestWorld.Boot();
        TestWorld.UseSceneTable();
        PlayerDataManager.Instance.createNewData();
        PlayerDataManager.Instance.PlayerData.createNewPetData(201);
        return PlayerDataManager.Instance.PlayerData;
    }

    /// <summary>
    /// Half a second of frames lets the new scene finish loading before commands look for its
    /// objects. The data is handed to replaceScene as given and may be null.
    /// </summary>
    static void Open(string scene, Dictionary<string, object> data = null)
    {
        SceneManager.Instance.replaceScene(scene, data);
        Player.RunSeconds(0.5f);
    }

    // What `show` prints.
    static string Screen()
    {
        // Commands.Output points at the writer only for this one command. It is set back to null
        // afterwards, so later commands print as before.
        var seen = new StringWriter();
        Commands.Output = seen;
        Commands.Execute("show");
        Commands.Output = null;
        return seen.ToString();
    }

    [Fact]
    public void ASongAboveThePetsLevelCannotBeChosenUntilThePetReachesIt()
    {
        var player = NewPlayer();
        Open("MiniGame2Select");
        Assert.True(Commands.Execute("tap song2"));
        Player.RunSeconds(0.5f);
        Assert.Equal("MiniGame2Select", Player.ActiveSceneName);
        // Raising XP to the level-5 threshold is expected to unlock song2. The select screen is
        // opened again so it is built from the new XP.
        player.CurrentPet.XP = StaticDataManager.Instance.GetExperience(5);
        Open("MiniGame2Select");
        Assert.True(Commands.Execute("tap song2"));
        Player.RunSeconds(0.5f);
        Assert.Equal("MiniGame2", Player.ActiveSceneName);
    }

    [Fact]
    public void TheChosenSongPlaysTouchesHitAndMissAndBackEndsTheRunWithItsScoreSaved()
    {
        var player = NewPlayer();
        Open("MiniGame2Select");
        Assert.True(Commands.Execute("tap song1"));
        Player.RunSeconds(0.5f);
        Assert.Equal("MiniGame2", Player.ActiveSceneName);
        // After start, 1.2 s of frames brings a note on screen to tap. The tap scores one, and the
        // touch on an empty spot is a miss that lowers HP to 0.875.
        Assert.True(Commands.Execute("tap btnStart"));
        Player.RunSeconds(1.2f);
        Assert.True(Commands.Execute("tap note(Clone)"));
        Assert.Equal(1, MusicGameLogicMgr.Instance.Score);
        Assert.True(Commands.Execute("touch 700 1200"));
        Assert.Equal(0.875f, MusicGameLogicMgr.Instance.HP);
        Assert.True(Commands.Execute("tap btnBack"));
        Assert.Contains("objFinish/txtSongName \"Morning Farm\"", Screen());
        Assert.Equal(1, player.GetMusicGameData(1).BestScore);
    }

    [Fact]
    public void ARestartPlaysTheFirstMelodyAtItsOwnTempo()
    {
        NewPlayer();
        MiniGameDataMgr.Instance.SelectedSongIdx = 0;
        Open("MiniGame2");
        // BeatTime is read before start and changes during the run, so matching it after the
        // restart shows the first melody's tempo was put back.
        var scene = (PianoScene)SceneManager.Instance.getScene();
        float first = scene.BeatTime;
        Assert.True(Commands.Execute("tap btnStart"));
        TestWorld.RunUntil(() => scene.BeatTime != first);
        // Waiting until the logic stops processing, plus one more second, lets the run finish and
        // the restart button appear.
        TestWorld.RunUntil(() => !MusicGameLogicMgr.Instance.isProcessing());
        Player.RunSeconds(1f);
        // The button is found before the tap because GameObject.Find returns only active objects,
        // and the restart hides it.
        var restart = GameObject.Find("btnRestart");
        Assert.True(Commands.Execute("tap btnRestart"));
        Assert.Equal(first, scene.BeatTime);
        // The new run has the play screen back: restart hidden, back shown, several fingers again.
        Assert.False(restart.activeSelf);
        Assert.NotNull(GameObject.Find("btnBack"));
        Assert.True(Input.multiTouchEnabled);
    }

    [Fact]
    public void StarsFollowTheSongsThresholdsCoinsPayPerStarAndALongNoteHeldNearlyThroughScoresInFull()
    {
        NewPlayer();
        // For song 1 the star count steps up between 7 and 8, between 13 and 14, and again by 20.
        // So 8 and 13 give one star, 14 gives two and 20 gives three.
        Assert.Equal(new[] { 0, 1, 1, 2, 3 }, new[] { 7, 8, 13, 14, 20 }.Select(s => MusicGameLogicMgr.CalculateStar(1, s)));
        var music = MusicGameLogicMgr.Instance;
        MiniGameDataMgr.Instance.SelectedSongIdx = 1;
        music.Score = 18;
        // A score of 18 on the selected song is expected to pay two stars, each worth the
        // DONKU_MUSIC_COINS setting.
        Assert.Equal(2 * (int)GDSetting.datas["DONKU_MUSIC_COINS"], music.GetMoney());
        music.Score = 0;
        // Two hold updates on one note, the second close to its end, together add 6. Score is
        // reset afterwards so the shared singleton carries no score into later tests.
        music.AddScoreByHold(0.1f, 2f, 4f);
        music.AddScoreByHold(1f, 2f, 4f);
        Assert.Equal(6, music.Score);
        music.Score = 0;
    }

    [Fact]
    public void StartBeginsATennisGameThatEndsOnAMissWithCoinsForEachReturnAndTheBestSaved()
    {
        var player = NewPlayer();
        TestWorld.LoadBundles("spine_assets");
        // A fixed seed makes the bot's rally repeat the same way on every run.
        Random.InitState(16);
        Open("MiniGame3", new Dictionary<string, object> { { TennisUI.GAME_MODE_PVC, null } });
        var game = Object.FindObjectOfType<TennisGameManager>();
        int money = player.Money;
        Assert.True(Commands.Execute("tap btnStart"));
        Assert.True(game.GameStarted);
        // Twenty touches on the player's side swing at the ball, and the game then runs until a
        // miss ends it.
        for (int i = 0; i < 20; i++)
            Commands.Execute("touch 360 192");
        TestWorld.RunUntil(() => !game.GameStarted);
        var screen = Screen();
        int returns = player.TennisBestScore;
        Assert.True(returns > 0);
        Assert.Contains("PveGroup/txtPveScore \"SCORE: " + returns + "\"", screen);
        Assert.Contains("objFinish/txtCoins \"+" + game.GetMoney() + "\"", screen);
        // Coins are the best score times DONKU_TENNIS_COINS, so the saved best must equal this
        // run's returns.
        Assert.Equal(money + returns * (int)GDSetting.datas["DONKU_TENNIS_COINS"], player.Money);
        // The bot's swings that hit the ball end in the idle loop.
        Player.RunSeconds(3f);
        // spineAnim is private, so it is read by reflection to check that at least one player's
        // animation name is idle.
        var spine = typeof(TennisPlayerControl).GetField("spineAnim", BindingFlags.NonPublic | BindingFlags.Instance);
        Assert.Contains(Object.FindObjectsOfType<TennisPlayerControl>(), p => ((Spine.Unity.SkeletonAnimation)spine.GetValue(p)).AnimationName == "idle");
    }

    [Fact]
    public void PlinkoDropsFromOnePointAreChargedPayTheSlotsTheyFallInAndAreRefusedWithoutTheCoins()
    {
        var player = NewPlayer();
        // A fixed seed makes the four drops repeatable and spreads them over more than one slot.
        Random.InitState(217);
        Open("Plinko");
        var plinko = PlinkoGameMgr.instance;
        var hit = typeof(PlinkoGameMgr).GetField("hitSlotIdx", BindingFlags.NonPublic | BindingFlags.Instance);
        // Maps a prize item to what the player holds: item 82 reads money, 117 reads gems, and any
        // other item reads the inventory count.
        System.Func<int, int> held = item => item == 82 ? player.Money : item == 117 ? player.Gems : PlayerInventory.Instance.GetItemCount(item);
        var slots = new HashSet<int>();
        for (int drop = 0; drop < 4; drop++)
        {
            int money = player.Money, spent = PlayerDataManager.Instance.ExtraPlayerData.SpentPlinko;
            // After these two touches the drop has cost 100 coins, and SpentPlinko has risen by
            // the same 100.
            Assert.True(Commands.Execute("touch 360 932"));
            Assert.True(Commands.Execute("touch 547 932"));
            Assert.Equal(money - 100, player.Money);
            Assert.Equal(spent + 100, PlayerDataManager.Instance.ExtraPlayerData.SpentPlinko);
            var prizes = plinko.CurrentSlotItem.ToArray();
            var before = prizes.Select(p => held(p.ItemId)).ToArray();
            // The pins deflect the egg into one slot, which pays its prize, and it pays no other.
            TestWorld.RunUntil(() => (int)hit.GetValue(plinko) >= 0);
            // hitSlotIdx is private and read by reflection. The slot is taken once the value is
            // zero or more, then the loop waits for CanDropEgg so the prize is paid before the
            // counts are compared.
            int slot = (int)hit.GetValue(plinko);
            slots.Add(slot);
            TestWorld.RunUntil(() => plinko.CanDropEgg);
            // held counts by item, not by slot. So every prize sharing the hit slot's item rises
            // by that slot's count, and all others stay unchanged.
            for (int i = 0; i < prizes.Length; i++)
                Assert.Equal(before[i] + (prizes[i].ItemId == prizes[slot].ItemId ? prizes[slot].Count : 0), held(prizes[i].ItemId));
        }
        Assert.True(slots.Count > 1);
        // With 50 coins a touch is refused: nothing is charged and the screen shows the coin
        // warning.
        player.Money = 50;
        Assert.True(Commands.Execute("touch 360 932"));
        Assert.Equal(50, player.Money);
        Assert.Contains("Not enough coins", Screen());
    }

    [Fact]
    public void OnlyAGatedPlinkoPrizeIsRolledAfterItsSpendAndWinningOneStartsTheSpendAgain()
    {
        NewPlayer();
        var extra = PlayerDataManager.Instance.ExtraPlayerData;
        // With nothing spent, slot index 3 is expected to hold item 117.
        extra.SpentPlinko = 0;
        Open("Plinko");
        var plinko = PlinkoGameMgr.instance;
        Assert.Equal(117, plinko.CurrentSlotItem[3].ItemId);
        // With 600 spent, slot index 5 gets the slot-6 row gated at 500. Triggering it as a win
        // sets SpentPlinko back to 0.
        extra.SpentPlinko = 600;
        plinko.CurrentSlotItem[5] = StaticDataManager.Instance.GetPlinkoDataBySlotId(6).First(p => p.ConditionMoney == 500);
        plinko.OnTriggerSlot(5);
        Assert.Equal(0, extra.SpentPlinko);
    }

    [Fact]
    public void TheRankingListsScoresInOrderWithThePlayersOwnRowAndOfflineAsksToConnect()
    {
        NewPlayer();
        string uid = PlayerDataManager.Instance.playerUid;
        // The uid is set to match the second ranking entry, so that entry becomes the player's own
        // row. The saved uid is restored before the asserts.
        PlayerDataManager.Instance.playerUid = "dev-bob";
        Open("MiniGame3Start");
        // The tap's result is not asserted, so the test goes on whether or not a tutorial panel is
        // there to close.
        Commands.Execute("tap TutorialHUD/Bg/Container/BtnClose");
        Assert.True(Commands.Execute("tap btnRanking"));
        Player.RunSeconds(0.5f);
        // With no connection the ranking asks the player to connect. Confirming dismisses it, and
        // the ranking data is then fed in directly.
        Assert.Contains("must be connected", Screen());
        Assert.True(Commands.Execute("tap BtnConfirm"));
        UIminiRankingMgr.instance.ReceivedRankingData(JsonMapper.ToObject(
            "[{\"uuid\": \"dev-alice\", \"name\": \"Alice\", \"record\": 7, \"rank\": 1}, {\"uuid\": \"dev-bob\", \"name\": \"Bob\", \"record\": 2, \"rank\": 2}]"));
        Player.RunSeconds(0.5f);
        var screen = Screen();
        PlayerDataManager.Instance.playerUid = uid;
        // Rows follow rank order, and the player's own row shows rank 2.
        Assert.True(screen.IndexOf("txtName \"Alice\"") < screen.IndexOf("txtName \"Bob\""));
        Assert.Contains("PlayerRank/imgOrder/Text \"2\"", screen);
        // A later list without the player shows the player unranked.
        UIminiRankingMgr.instance.ReceivedRankingData(JsonMapper.ToObject("[{\"uuid\": \"dev-alice\", \"name\": \"Alice\", \"record\": 7, \"rank\": 1}]"));
        Player.RunSeconds(0.5f);
        Assert.Contains("PlayerRank/imgOrder/Text \"----\"", Screen());
    }
}
