// Example: the chat client of src/TALNEZO (NetworkHelper, as a chat screen would call it) joined to the chat server
// stand-in. Two clients join, the first says hello and the second gets it; then a client tries a port where nothing
// listens. Each notice the client raises is printed.
//     python3 stubs/chat-server/server.py 8095 &
//     dotnet build stubs/chat-server/example && mono stubs/chat-server/example/bin/Debug/net48/ChatExample.exe 8095
using System;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using BSON;
using TALNEZO.Network;
using UnityEngine.StandIn;

static class ChatExample
{
    static void Main(string[] args)
    {
        int port = args.Length > 0 ? int.Parse(args[0]) : 8095;
        foreach (var name in new[] { NotificationDef.kEventSocketConnected, NotificationDef.kEventSocketDisconnected, NotificationDef.kEventChatUserList, NotificationDef.kEventChatReceive, NotificationDef.kEventChatBoardcast })
        {
            var n = name;
            NotificationHelper.Instance.register(n, data => Console.WriteLine(n + " " + Describe(data)));
        }
        var first = NetworkHelper.Instance;
        var second = new NetworkHelper();
        first.ConnectSocket("127.0.0.1", port);
        Run();
        second.ConnectSocket("127.0.0.1", port);
        Run();
        var msg = new BSONObject();
        msg["type"] = 3;
        msg["msg"] = "hello from the first client";
        first.send(msg);
        Run();
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        int closed = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        Console.WriteLine("connecting to 127.0.0.1:" + closed + ", where nothing listens");
        new NetworkHelper().ConnectSocket("127.0.0.1", closed);
        Run();
    }

    // Frames for a second of the wall clock: the client's notices reach the game's thread in a frame.
    static void Run()
    {
        for (int i = 0; i < 50; i++)
        {
            Player.RunFrame();
            Thread.Sleep(20);
        }
    }

    static string Describe(object data)
    {
        var list = data as SimpleChatUserList;
        if (list != null) return "my id " + (int)list.data["id"];
        var got = data as SimpleChatReceive;
        if (got != null) return "from " + (int)got.data["id"] + ": " + (string)got.data["msg"];
        return data == null ? "" : data.ToString();
    }
}
