// Stand-in for the Unity engine: runs coroutines and Invoke calls on the frame clock.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.StandIn
{
    internal static class Scheduler
    {
        static readonly List<Coroutine> s_Running = new List<Coroutine>();
        static readonly object NextFrame = new object();
        static readonly object EndOfFrame = new object();

        internal static void Start(Coroutine co)
        {
            s_Running.Add(co);
            Step(co);
        }

        static bool Alive(Coroutine co)
        {
            if (co.m_Done) return false;
            var o = co.m_Owner;
            if (o == null || o.m_Destroyed || !o.gameObject.activeInHierarchy) { co.Stop(); return false; }
            return true;
        }

        // Runs the coroutine until its next yield.
        static void Step(Coroutine co)
        {
            co.m_Waiting = null;
            while (Alive(co))
            {
                var top = co.m_Stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e) { Debug.LogException(e); co.Stop(); return; }
                if (!Alive(co)) return;
                if (!more)
                {
                    co.m_Stack.Pop();
                    if (co.m_Stack.Count == 0) { co.Stop(); return; }
                    continue;
                }
                var cur = top.Current;
                if (cur is IEnumerator && !(cur is Coroutine)) { co.m_Stack.Push((IEnumerator)cur); continue; }
                if (cur is WaitForSeconds) { co.m_Waiting = cur; co.m_WaitUntil = Time.time + ((WaitForSeconds)cur).m_Seconds; }
                else if (cur is WaitForEndOfFrame) co.m_Waiting = EndOfFrame;
                else if (cur is Coroutine || cur is AsyncOperation) co.m_Waiting = cur;
                else { co.m_Waiting = NextFrame; co.m_WaitUntil = Time.frameCount; }
                return;
            }
        }

        static bool Ready(Coroutine co)
        {
            var w = co.m_Waiting;
            if (w == NextFrame) return Time.frameCount > co.m_WaitUntil;
            if (w is WaitForSeconds) return Time.time >= co.m_WaitUntil;
            var c = w as Coroutine;
            if (c != null) return c.m_Done;
            var a = w as AsyncOperation;
            if (a != null) return a.isDone;
            return false;
        }

        internal static void ResumeCoroutines(bool endOfFrame)
        {
            foreach (var co in s_Running.ToArray())
            {
                if (!Alive(co)) continue;
                if (endOfFrame ? co.m_Waiting == EndOfFrame : Ready(co)) Step(co);
            }
            s_Running.RemoveAll(c => c.m_Done);
        }

        internal static void RunInvokes()
        {
            foreach (var b in Lifecycle.Snapshot())
            {
                if (b.m_Invokes.Count == 0) continue;
                foreach (var inv in b.m_Invokes.ToArray())
                {
                    if (b.m_Destroyed || Time.time < inv.time || !b.m_Invokes.Contains(inv)) continue;
                    if (inv.repeat > 0f) inv.time += inv.repeat; else b.m_Invokes.Remove(inv);
                    var m = Lifecycle.FindMethod(b.GetType(), inv.method);
                    if (m == null) Debug.LogError("Trying to Invoke method: " + b.GetType().Name + "." + inv.method + " couldn't be called.");
                    else Lifecycle.Invoke(b, m, null);
                }
            }
        }
    }
}
