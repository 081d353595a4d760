using System;
using System.Collections.Generic;
using System.Threading;
using UnityEngine;

// Runs actions on the Unity (main) thread: at once when already there, otherwise in the next
// frame's Update. The thread that first uses it is taken as the Unity thread.
public static class ThreadHelper
{
    static Thread unityThread;
    static readonly Queue<Action> pending = new Queue<Action>();

    public static void InitThreadHandler()
    {
        if (unityThread != null)
            return;
        unityThread = Thread.CurrentThread;
        var runner = new GameObject("ThreadHelper");
        UnityEngine.Object.DontDestroyOnLoad(runner);
        runner.AddComponent<Runner>();
    }

    public static bool IsInUnityThread
    {
        get
        {
            InitThreadHandler();
            return Thread.CurrentThread == unityThread;
        }
    }

    public static void RunInUnityThread(Action action)
    {
        if (IsInUnityThread)
        {
            action();
            return;
        }
        lock (pending)
            pending.Enqueue(action);
    }

    public static void RunInUnityThread<T1, T2>(Action<T1, T2> action, T1 arg1, T2 arg2)
    {
        RunInUnityThread(() => action(arg1, arg2));
    }

    class Runner : MonoBehaviour
    {
        void Update()
        {
            while (true)
            {
                Action action;
                lock (pending)
                {
                    if (pending.Count == 0)
                        return;
                    action = pending.Dequeue();
                }
                action();
            }
        }
    }
}
