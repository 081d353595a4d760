using System;
using UnityEngine;

// The studio's network check (not the engine's NetworkReachability enum).
public class NetworkReachability
{
    static NetworkReachability instance;

    public static NetworkReachability Instance
    {
        get { return instance ?? (instance = new NetworkReachability()); }
    }

    // Tells the callback whether the device can reach the internet.
    public void checkNetworkAbility(Action<bool> callback)
    {
        callback(Application.internetReachability != UnityEngine.NetworkReachability.NotReachable);
    }
}
