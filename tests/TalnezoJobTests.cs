/*
 * Covers the second game and its networking. The Worries start downloads and caches the math
 * table, the table's building rows load as their own subclasses, and KeepAttack rounds are played
 * frame by frame from WorriesWorld. The chat client's socket notices are checked against a local
 * Python server, a port that refuses and a server that resets. WithAssetHost sends asset downloads
 * to files in the repository, and WaitFor runs frames on the wall clock because the notices follow
 * socket traffic rather than frame counts. DebugSceneTests covers the debug HUD and scenes run
 * without the usual setup.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using BSON;
using TALNEZO;
using TALNEZO.Network;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

// The second game as the program joins it: the phone's side calls initWorriesData, the math table comes from
// the asset host's files, and its rows become their own record types.
public class TalnezoJobTests
{
    // While the action runs, the asset host the code names is the stand-in's files (as UNITY_HOST_MAP does).
    static void WithAssetHost(Action action)
    {
        // The host map is a private static of WebTransfer, reached by reflection. The added entry
        // points the host at a file URI of the repository's asset-server folder, and finally
        // removes it so later tests see no mapping.
        var hosts = (Dictionary<string, string>)typeof(WWW).Assembly.GetType("UnityEngine.WebTransfer").GetField("s_Hosts", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
        hosts["assets.example"] = new Uri(TestWorld.Repo("stubs/asset-server")).AbsoluteUri;
        try { action(); } finally { hosts.Remove("assets.example"); }
    }

    [Fact]
    public void TheWorriesStartDownloadsTheMathTableAndOpensWorriesWorld()
    {
        TestWorld.Boot();
        TestWorld.UseSceneTable();
        WithAssetHost(() =>
        {
            Assert.True(Commands.Execute("message App initWorriesData"));
            // The version preference only becomes positive once the download has stored it, so the
            // loop waits for the fetch to finish.
            TestWorld.RunUntil(() => PlayerPrefs.GetFloat("GFGDBVersion") > 0);
        });
        // One more frame lets the scene switch to WorriesWorld.
        Player.RunFrame();
        Assert.Equal("WorriesWorld", Player.ActiveSceneName);
        Assert.True(File.Exists(FileUtils.Instance.getInternalPath() + "talnezo.sqlite"));
        Assert.Equal(1f, PlayerPrefs.GetFloat("GFGDBVersion"));
        Assert.Equal(60, TALNEZOMathTable.Instance.ArmyData[2].getHp(0));
        // Offline, the version check fails, and the saved table is read.
        TALNEZOMathTable.Instance.Clear();
        // Clear empties ArmyData, so a Count above zero shows the table was read again. This call
        // is outside WithAssetHost, so the host is no longer mapped.
        Assert.True(Commands.Execute("message App initWorriesData"));
        TestWorld.RunUntil(() => TALNEZOMathTable.Instance.ArmyData.Count > 0);
        Assert.Equal(60, TALNEZOMathTable.Instance.ArmyData[2].getHp(0));
    }

    [Fact]
    public void DefenseObstacleAndFactoryRowsBecomeTheirOwnBuildingTypes()
    {
        TestWorld.Boot();
        // The cached table is copied over any earlier file, so readMathTable reads these rows
        // without a download.
        File.Copy(TestWorld.Repo("stubs/asset-server/testing/talnezo.sqlite"), FileUtils.Instance.getInternalPath() + "talnezo.sqlite", true);
        TALNEZOMathTable.Instance.readMathTable();
        var table = TALNEZOMathTable.Instance.BuildingData;
        // Each row index holds its own building type: 4 is a defense building, 5 an obstacle, 3 an
        // arm factory and 1 storage, each checked through a field only that type has.
        var cannon = Assert.IsType<SDDefenseBuilding>(table[4]);
        Assert.Equal(9f, cannon.AttRangeMax);
        Assert.Equal(8, cannon.getDamage(0));
        Assert.Equal(100, Assert.IsType<SDObstacleBuilding>(table[5]).RemoveCube);
        Assert.Equal(30, Assert.IsType<SDArmFactoryBuilding>(table[3]).getQueueLimit(1));
        Assert.Equal(1000, Assert.IsType<SDStorageBuilding>(table[1]).getAdditCapacity(0).coin);
    }

    // WorriesWorld's button opens KeepAttack, whose start button starts a round.
    static void StartKeepAttack(string supporterAttack = null)
    {
        TestWorld.Boot();
        TestWorld.UseSceneTable();
        // Half a second lets WorriesWorld's button appear. The frame after KeepAttack opens lets
        // its input fields exist before anything is typed.
        SceneManager.Instance.replaceScene("WorriesWorld");
        Player.RunSeconds(0.5f);
        Assert.True(Commands.Execute("tap btnKeepAttack"));
        TestWorld.RunUntil(() => Player.ActiveSceneName == "KeepAttack");
        Player.RunFrame();
        if (supporterAttack != null)
            Assert.True(Commands.Execute("type SupporterOption/Attack/atkInputField " + supporterAttack));
        Assert.True(Commands.Execute("tap btnStart"));
    }

    [Fact]
    public void ASupporterAttackThatIsNotANumberStartsTheRoundWithTheDefault()
    {
        // abc is not a number, yet the round must still start and run.
        StartKeepAttack("abc");
        Assert.True(ShootMgr.instance.GameRunning);
    }

    [Fact]
    public void AKeepAttackRoundFromWorriesWorldKillsTheUnitThePlayerAimsAt()
    {
        StartKeepAttack();
        Player.RunFrame();
        var unit = UnityEngine.Object.FindObjectOfType<ShootDefender>();
        var player = ShootMgr.instance.Player.transform;
        // Each frame the player is turned to face the unit, for at most 500 frames or until the
        // unit is deactivated.
        for (int i = 0; i < 500 && unit.gameObject.activeSelf; i++)
        {
            player.LookAt(unit.transform.position);
            Player.RunFrame();
        }
        Assert.False(unit.gameObject.activeSelf);
        Assert.Equal(0f, unit.CurrentHp);
    }

    [Fact]
    public void AKeepAttackRoundWhereThePlayerLooksAwayIsLostToTheUnitsAttacks()
    {
        StartKeepAttack();
        // The units come from ahead; the player's bullets fly the other way.
        ShootMgr.instance.Player.transform.rotation = Quaternion.Euler(0, 180, 0);
        // Up to 6000 frames give the units time to wear the player's HP down. The loop stops early
        // once the round ends.
        for (int i = 0; i < 6000 && ShootMgr.instance.GameRunning; i++)
            Player.RunFrame();
        Assert.Equal("HP: 0/100", GameObject.Find("KeepAttack/txtPlayerHp").GetComponent<UnityEngine.UI.Text>().text);
        Assert.StartsWith("Game Over", GameObject.Find("KeepAttack/Image/txtSummary").GetComponent<UnityEngine.UI.Text>().text);
    }

    static int FreePort()
    {
        // Port 0 asks the system for a free port. The listener stops at once, so the port is free
        // for a server to take, or stays closed so a connect to it is refused.
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        int port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        return port;
    }

    // Frames on the wall clock until the condition holds (at most 5 s): the chat client's notices come from its sockets.
    internal static void WaitFor(Func<bool> done)
    {
        // On timeout it returns without failing, and the caller's assert reports it.
        for (int i = 0; i < 500 && !done(); i++)
        {
            Player.RunFrame();
            Thread.Sleep(10);
        }
    }

    [Fact]
    public void TwoChatClientsExchangeAMessageThroughTheChatServer()
    {
        TestWorld.Boot();
        int port = FreePort(), joined = 0;
        string got = null;
        // joined counts user-list notices, one per client that joins. got keeps the msg field of
        // the received chat.
        Action<object> onJoin = d => joined++;
        Action<object> onReceive = d => got = ((SimpleChatReceive)d).data["msg"];
        NotificationHelper.Instance.register(NotificationDef.kEventChatUserList, onJoin);
        NotificationHelper.Instance.register(NotificationDef.kEventChatReceive, onReceive);
        var server = Process.Start(new ProcessStartInfo("python3", "\"" + TestWorld.Repo("stubs/chat-server/server.py") + "\" " + port) { UseShellExecute = false, RedirectStandardOutput = true });
        try
        {
            // Reading one line blocks until the server writes its first output, which serves as
            // the ready signal before the clients connect.
            server.StandardOutput.ReadLine();
            var first = new NetworkHelper();
            first.ConnectSocket("127.0.0.1", port);
            new NetworkHelper().ConnectSocket("127.0.0.1", port);
            WaitFor(() => joined == 2);
            var msg = new BSONObject();
            msg["type"] = 3;
            msg["msg"] = "hello";
            // The message is sent from the first client, and got is filled by the first
            // chat-receive notice.
            first.send(msg);
            WaitFor(() => got != null);
            Assert.Equal("hello", got);
        }
        finally
        {
            // The server is killed and both handlers unregistered even when an assert fails, so
            // none fire in later tests.
            server.Kill();
            NotificationHelper.Instance.unregister(NotificationDef.kEventChatUserList, onJoin);
            NotificationHelper.Instance.unregister(NotificationDef.kEventChatReceive, onReceive);
        }
    }

    [Fact]
    public void ARefusedChatConnectionIsReportedAsDisconnectedNotConnected()
    {
        TestWorld.Boot();
        var seen = new List<string>();
        Action<object> onConnected = d => seen.Add("connected");
        Action<object> onDisconnected = d => seen.Add("disconnected");
        NotificationHelper.Instance.register(NotificationDef.kEventSocketConnected, onConnected);
        NotificationHelper.Instance.register(NotificationDef.kEventSocketDisconnected, onDisconnected);
        // Nothing listens on a fresh free port, so the connect is refused.
        new NetworkHelper().ConnectSocket("127.0.0.1", FreePort());
        WaitFor(() => seen.Count > 0);
        // After the first notice, 200 ms and one more frame let any late connected notice arrive
        // before the asserts.
        Thread.Sleep(200);
        Player.RunFrame();
        NotificationHelper.Instance.unregister(NotificationDef.kEventSocketConnected, onConnected);
        NotificationHelper.Instance.unregister(NotificationDef.kEventSocketDisconnected, onDisconnected);
        Assert.Contains("disconnected", seen);
        Assert.DoesNotContain("connected", seen);
    }

    [Fact]
    public void AChatConnectionTheServerResetsIsReportedAsDisconnected()
    {
        TestWorld.Boot();
        var server = new TcpListener(IPAddress.Loopback, 0);
        server.Start();
        int disconnected = 0;
        Action<object> onDisconnected = d => disconnected++;
        NotificationHelper.Instance.register(NotificationDef.kEventSocketDisconnected, onDisconnected);
        new NetworkHelper().ConnectSocket("127.0.0.1", ((IPEndPoint)server.LocalEndpoint).Port);
        var client = server.AcceptSocket();
        // Linger on with a zero timeout makes Close reset the connection instead of ending it
        // gracefully.
        client.LingerState = new LingerOption(true, 0);
        // The pause lets the client finish connecting before the reset.
        Thread.Sleep(200);
        client.Close();
        WaitFor(() => disconnected > 0);
        NotificationHelper.Instance.unregister(NotificationDef.kEventSocketDisconnected, onDisconnected);
        server.Stop();
        // One reset must give exactly one disconnected notice.
        Assert.Equal(1, disconnected);
    }
}

// The debug HUD with the Boot scene's useDebugBundle set, and the scenes that are played on their own.
public class DebugSceneTests
{
    [Fact]
    public void WithUseDebugBundleTheGemButtonOpensTheDebugHudWhoseButtonsChangeMoneyAndThePet()
    {
        TestWorld.Boot();
        TestWorld.UseSceneTable();
        TestWorld.LoadBundles("pet_212");
        PlayerDataManager.Instance.createNewData();
        PlayerDataManager.Instance.PlayerData.createNewPetData(212);
        SceneManager.Instance.replaceScene("MainGameScene");
        // The HUD is used only once the world is in farm mode. useDebugBundle is set after that
        // point and cleared in finally.
        TestWorld.RunUntil(() => GameWorld.Instance != null && GameWorld.Instance.CurGameMode == GameWorld.GameMode.kGameModeFarm);
        McAppController.instance.useDebugBundle = true;
        // The HUDs that earlier screens left open (a tutorial) would take the taps.
        TestWorld.CloseHuds();
        Player.RunSeconds(1f);
        try
        {
            int money = PlayerDataManager.Instance.PlayerData.Money;
            Assert.True(Commands.Execute("tap btnGem"));
            Player.RunSeconds(0.5f);
            Assert.True(Commands.Execute("tap DebugHUD/btnADDMoney"));
            Assert.True(Commands.Execute("tap DebugHUD/BtnHurgryStatus"));
            // The money check allows more than 10000 instead of an exact sum, while the hunger
            // button must leave hunger at exactly 0.
            Assert.True(PlayerDataManager.Instance.PlayerData.Money >= money + 10000);
            Assert.Equal(0f, PlayerDataManager.Instance.PlayerData.CurrentPet.Hunger);
        }
        finally
        {
            McAppController.instance.useDebugBundle = false;
        }
    }

    [Fact]
    public void TheTrailerOpensTheNextSceneItsDataNamesTwoSecondsAfterTheVideoStarts()
    {
        TestWorld.Boot();
        TestWorld.UseSceneTable();
        SceneManager.Instance.replaceScene("DonkuTrailerScene", new Dictionary<string, object> { { "videoName", "trailer.mp4" }, { "nextScene", "WorriesWorld" } });
        // At 1.5 s the trailer is still showing, and by 2.5 s the scene named in its data has
        // opened.
        Player.RunSeconds(1.5f);
        Assert.Equal("DonkuTrailerScene", Player.ActiveSceneName);
        Player.RunSeconds(1f);
        Assert.Equal("WorriesWorld", Player.ActiveSceneName);
    }

    [Fact]
    public void APetWithoutAPlayerAsTheCheckSceneMakesItEatsAndGrows()
    {
        TestWorld.Boot();
        // The pet is built with only a PID and no player data, yet eating a food must still raise
        // its XP.
        var pet = new McPet { PID = 203 };
        pet.EatFood(StaticDataManager.Instance.getAllFoods()[3]);
        Assert.True(pet.XP > 0);
    }
}
