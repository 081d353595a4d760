/*
 * Runs callbacks at set moments or at repeating intervals, measured against
 * DateTimeScaler.dateTime, from one coroutine on a single shared instance. The Set and Resume
 * methods wrap a ScheduledEvent, hand out an increasing id and place the event in a pending
 * dictionary. The loop moves pending events into the live dictionary at the start of each pass,
 * fires the ones that are due one per frame, and applies removals after the pass, so callbacks can
 * add or remove events without changing the dictionary being enumerated. waitingTime holds the
 * earliest next firing time, and the loop sleeps until the clock reaches it. The coroutine ends
 * itself when nothing is left, and the next added event starts it again.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Debug = UnityEngine.Debug;

public class McScheduler : MonoBehaviour
{
    [Flags]
    public enum ScheduleFlags
    {
        None = 0,
        DoNotQueue = 1,
    }

    /// <summary>
    /// One scheduled callback; nextScheduledTime and interval are both in ticks.
    /// </summary>
    private class ScheduledEvent
    {
        public readonly Action callback;
        public readonly long interval;
        public readonly ScheduleType type;
        public readonly ScheduleFlags flags;

        public long nextScheduledTime;

        /// <summary>
        /// The first firing is one timeout after now. For a Timer the interval is stored but never
        /// read again.
        /// </summary>
        internal ScheduledEvent(ScheduleType type, TimeSpan timeout, Action callback, ScheduleFlags flags)
        {
            this.type = type;

            interval = timeout.Ticks;
            nextScheduledTime = (DateTimeScaler.dateTime + timeout).Ticks;

            this.callback = callback;
            this.flags = flags;
        }

        /// <summary>
        /// One-shot event at a fixed moment, converted to UTC ticks.
        /// </summary>
        internal ScheduledEvent(DateTime alarmTime, Action callback, ScheduleFlags flags)
        {
            type = ScheduleType.Timer;

            interval = 0;
            nextScheduledTime = alarmTime.ToUniversalTime().Ticks;

            this.callback = callback;
            this.flags = flags;
        }

        /// <summary>
        /// Repeating event whose first firing is at lastUpdateTime. A time in the past fires on the
        /// next pass, and later firings keep that phase.
        /// </summary>
        internal ScheduledEvent(DateTime lastUpdateTime, TimeSpan interval, Action callback, ScheduleFlags flags)
        {
            type = ScheduleType.Interval;

            this.interval = interval.Ticks;
            nextScheduledTime = lastUpdateTime.ToUniversalTime().Ticks;

            this.callback = callback;
            this.flags = flags;
        }
    }

    private enum ScheduleType
    {
        Interval,
        Timer,
    }

    private static McScheduler instance;

    /// <summary>
    /// Last id handed out; ids start at 1 and are not reused.
    /// </summary>
    private int registeredIds;

    private Coroutine updateCheckCoroutine;
    
    /// <summary>
    /// Earliest next firing time in ticks across live events. It is rebuilt every pass and lowered
    /// by each newly added event, so a sleeping loop wakes early.
    /// </summary>
    private long waitingTime;

    private readonly Dictionary<int, ScheduledEvent> addingScheduledEvents = new Dictionary<int, ScheduledEvent>();
    private readonly Dictionary<int, ScheduledEvent> scheduledEvents = new Dictionary<int, ScheduledEvent>();
    private readonly HashSet<int> removingScheduledEvents = new HashSet<int>();

    public event Action<int> OnScheduleFired;

    public static McScheduler Instance => instance;

    private static long CurrentTicks => DateTimeScaler.dateTime.Ticks;

    /// <summary>
    /// Returns true for any known id, even one already marked. An event still waiting to be added is
    /// dropped at once, a scheduled one at the end of the running pass.
    /// </summary>
    public bool RemoveHandler(int id)
    {
        if (addingScheduledEvents.Remove(id))
            return true;

        if (scheduledEvents.ContainsKey(id))
        {
            removingScheduledEvents.Add(id);
            return true;
        }

        return false;
    }

    public int SetAlarm(DateTime alarmTime, Action callback, ScheduleFlags flags = ScheduleFlags.None)
    {
        return AddScheduledEvent(new ScheduledEvent(alarmTime, callback, flags));
    }

    public int ResumeInterval(DateTime lastUpdate, TimeSpan interval, Action callback, ScheduleFlags flags = ScheduleFlags.None)
    {
        return AddScheduledEvent(new ScheduledEvent(lastUpdate, interval, callback, flags));
    }

    public int SetInterval(TimeSpan interval, Action callback, ScheduleFlags flags = ScheduleFlags.None)
    {
        return AddScheduledEvent(new ScheduledEvent(ScheduleType.Interval, interval, callback, flags));
    }

    public int ResumeTimeout(DateTime lastUpdate, TimeSpan timeout, Action callback, ScheduleFlags flags = ScheduleFlags.None)
    {
        // Fires once at lastUpdate plus timeout; a moment that has already passed fires on the
        // next pass.
        return AddScheduledEvent(new ScheduledEvent(lastUpdate + timeout, callback, flags));
    }

    public int SetTimeout(TimeSpan timeout, Action callback, ScheduleFlags flags = ScheduleFlags.None)
    {
        return AddScheduledEvent(new ScheduledEvent(ScheduleType.Timer, timeout, callback, flags));
    }

    public void StartSchedule()
    {
        // Check if execution not required
        if (updateCheckCoroutine != null ||
            !(addingScheduledEvents.Count > 0 || scheduledEvents.Count > 0))
            return;

        updateCheckCoroutine = SmartCoroutineHelper.StartCoroutine(this, UpdateCheckLoop());
        Debug.Log("[MCScheduler] New process coroutine requested.");
    }

    private int AddScheduledEvent(ScheduledEvent ev)
    {
        int id = ++registeredIds;
        addingScheduledEvents.Add(id, ev);
        RegisterNextEventTime(ev);

        // Does nothing if the loop is already running; otherwise it starts the loop for this
        // event.
        StartSchedule();

        return id;
    }

    private void Awake()
    {
        // Only the first instance stays; any later one removes this component.
        if (instance != null && instance != this)
        {
            Debug.LogWarning("[MCScheduler] Duplicated MCScheduler found!");
            Destroy(this);
            return;
        }

        DontDestroyOnLoad(this);

        instance = this;
    }

    private void OnDestroy()
    {
        instance = null;
    }

    private void RegisterNextEventTime(ScheduledEvent ev)
    {
        // Math.Min keeps the earliest time. The loop resets waitingTime to long.MaxValue each
        // pass, and then every surviving event lowers it.
        waitingTime = Math.Min(waitingTime, ev.nextScheduledTime);
    }

    private IEnumerator UpdateCheckLoop()
    {
        // Delay start for 1 frame
        yield return null;

        var removalIds = new HashSet<int>();
        // Built once. Each frame it re-reads the clock and waitingTime, so a lowered waitingTime
        // ends the wait.
        var waitForNextSchedule = new WaitWhile(() => CurrentTicks < waitingTime);

        while (true)
        {
            // Reset so that only times registered in this pass decide the next wake-up.
            waitingTime = long.MaxValue;

            // Initialize waiting events.
            foreach (var kv in addingScheduledEvents)
                scheduledEvents[kv.Key] = kv.Value;
            addingScheduledEvents.Clear();

            foreach (var kv in scheduledEvents)
            {
                // Read for each event, because each event takes its own frame and time moves on
                // between them.
                long currentTicks = CurrentTicks;
                bool removing = false;

                // Filter out the event scheduled to remove.
                if (!removingScheduledEvents.Contains(kv.Key))
                {
                    var ev = kv.Value;

                    if (currentTicks >= ev.nextScheduledTime)
                    {
                        try
                        {
                            // The callback and the notification are wrapped separately, so a
                            // throwing handler is logged without ending the loop or skipping the
                            // other one.
                            ev.callback();
                        }
                        catch (Exception e)
                        {
                            Debug.LogException(e, this);
                        }
                        
                        try
                        {
                            OnScheduleFired?.Invoke(kv.Key);
                        }
                        catch (Exception e)
                        {
                            Debug.LogException(e, this);
                        }

                        switch (ev.type)
                        {
                            // Without DoNotQueue the next time only advances by one interval, so
                            // after a long gap the event fires again on each following pass until
                            // it catches up.
                            case ScheduleType.Interval:
                                // Update next scheduled time.
                                if ((ev.flags & ScheduleFlags.DoNotQueue) == ScheduleFlags.DoNotQueue)
                                {
                                    // Skips missed firings but keeps the phase. With interval 10,
                                    // due at 100 and now 135, this gives 135 + 10 - 35 % 10 = 140,
                                    // instead of catching up at 110, 120 and 130.
                                    ev.nextScheduledTime =
                                        currentTicks + ev.interval - (currentTicks - ev.nextScheduledTime) % ev.interval;
                                }
                                else
                                    ev.nextScheduledTime += ev.interval;
                                break;
                            case ScheduleType.Timer:
                                // Timers fire once. The id is removed after the pass and is not
                                // registered for waking.
                                removalIds.Add(kv.Key);
                                removing = true;
                                break;
                        }
                    }

                    if (!removing)
                        RegisterNextEventTime(ev);
                }

                // Yields after every event, so a pass over N events spans N frames.
                yield return null;
            }

            // Marked removals are applied together with expired timers after enumeration ends,
            // since the dictionary cannot change while it is enumerated.
            removalIds.UnionWith(removingScheduledEvents);
            removingScheduledEvents.Clear();

            // Remove expired events.
            foreach (int id in removalIds)
                scheduledEvents.Remove(id);
            removalIds.Clear();

            // Dismiss self if removed all waiting events.
            if (scheduledEvents.Count < 1 && addingScheduledEvents.Count < 1)
            {
                // Cleared so that the next AddScheduledEvent call starts a new loop through
                // StartSchedule.
                updateCheckCoroutine = null;
                Debug.LogFormat("[MCScheduler] Schedule process coroutine dismissed.");
                yield break;
            }

            yield return waitForNextSchedule;
        }
    }
}
