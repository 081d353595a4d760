/*
 * Groups the enums that classify notes: how a note is triggered, its lifecycle state while on
 * screen, and how a beat plays.
 */
using UnityEngine;

public class NoteDef
{
    public enum PitchTiggerType
    {
        none = 0,
        kTriggerTab = 1,
        kTriggerLongPress = 2,
        kTriggerNoTab = 3
    };
    public enum NoteState
    {
        none = 0,
        ready = 1,
        startHold = 2,
        holding = 3,
        ignore = 4,
        finish = 5
    }
    public enum BeatPlayMode
    {
        single,
        sametime,
        average,
        asap
    }
    public NoteDef()
    {

    }
}
