/*
 * Plays the server side of the chat client over a loopback TcpListener. It writes and reads raw
 * frames made of a type byte, a 16-bit length low byte first, and a BSON body. It then checks that
 * the shooting game's pool hands back a returned object once.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using BSON;
using TALNEZO;
using TALNEZO.Network;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

// The second game: its chat client's framing and the object pool of the shooting game.
public class TalnezoTests
{
    [Fact]
    public void ChatClientAnswersThePingPassesABroadcastOnAndFramesWhatItSends()
    {
        var server = new TcpListener(IPAddress.Loopback, 0);
        server.Start();
        object got = null;
        Action<object> onBoardcast = id => got = id;
        NotificationHelper.Instance.register(NotificationDef.kEventChatBoardcast, onBoardcast);
        NetworkHelper.Instance.ConnectSocket("127.0.0.1", ((IPEndPoint)server.LocalEndpoint).Port);
        using (var client = server.AcceptTcpClient())
        {
            var stream = client.GetStream();
            stream.ReadTimeout = 5000;
            // The ping carries length 0, which is the two zero bytes after the type.
            stream.Write(new byte[] { (byte)PacketType.kHandShakePing, 0, 0 }, 0, 3);
            // The pong has no data, so it is its type byte alone.
            Assert.Equal((int)PacketType.kHandShakePong, stream.ReadByte());
            var bs = new BSONObject();
            bs["type"] = 4;
            bs["id"] = 7;
            var body = SimpleBSON.Dump(bs);
            // Type 0, then the body length low byte first, then the BSON body.
            var frame = new byte[] { 0, (byte)body.Length, (byte)(body.Length >> 8) }.Concat(body).ToArray();
            // The data comes in two parts, as TCP may deliver it.
            stream.Write(frame, 0, 5);
            // The 200 ms pause makes the two parts arrive as separate reads.
            Thread.Sleep(200);
            stream.Write(frame, 5, frame.Length - 5);
            TalnezoJobTests.WaitFor(() => got != null);
            Assert.Equal(7, got);
            // A header may come in parts too.
            got = null;
            stream.Write(frame, 0, 1);
            Thread.Sleep(200);
            stream.Write(frame, 1, frame.Length - 1);
            TalnezoJobTests.WaitFor(() => got != null);
            Assert.Equal(7, got);
            // send frames the payload itself: type 0, length 2, then the two bytes.
            NetworkHelper.Instance.send(new byte[] { 9, 8 });
            var sent = new byte[5];
            // Read may return fewer bytes than asked, so it loops until all five are in.
            for (int n = 0; n < 5; ) n += stream.Read(sent, n, 5 - n);
            Assert.Equal(new byte[] { 0, 2, 0, 9, 8 }, sent);
        }
        NotificationHelper.Instance.unregister(NotificationDef.kEventChatBoardcast, onBoardcast);
        server.Stop();
    }

    [Fact]
    public void ThePoolHandsBackWhatWasPutBackOnceAndMakesACopyWhenEmpty()
    {
        var pool = new GameObject("pool").AddComponent<ShootObjectPool>();
        var bullet = ShootObjectPool.instance.PopPoolObject(ShootDef.PLAYER_BULLET_PATH);
        pool.PushObject(ShootDef.PLAYER_BULLET_PATH, bullet);
        // The same object is pushed twice, but the pool hands it back only once, and the next pop
        // makes a new copy.
        pool.PushObject(ShootDef.PLAYER_BULLET_PATH, bullet);
        Assert.False(bullet.activeSelf);
        Assert.Same(bullet, pool.PopPoolObject(ShootDef.PLAYER_BULLET_PATH));
        Assert.True(bullet.activeSelf);
        Assert.NotSame(bullet, pool.PopPoolObject(ShootDef.PLAYER_BULLET_PATH));
        UnityEngine.Object.DestroyImmediate(pool.gameObject);
    }
}
