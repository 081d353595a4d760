/*
 * Keeps step counts per day. StepCounterController is a lazily created singleton that maps a date
 * string to a StepHistory, and SumStep adds up that history's list of counts. saveRecord appends
 * DonkuRunnerNative.Instance.Steps under today's short date while IsStarted holds, and findRecod
 * returns the total for a date key.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class StepHistory
{
    public  String dateTime = System.DateTime.Now.ToShortDateString();
    public List<int> steps = new List<int>();

    public StepHistory()
    {
    }

    public void addRecord(int value)
    {
        steps.Add(value);
    }

    public int SumStep()
    {
        int retVal = 0;

        foreach(int val in steps)
        {
            retVal += val;
        }

        return retVal;
    }



}

public class StepCounterController
{
    private static StepCounterController mStepCounterController = null;
    private Dictionary<string, StepHistory> historys = new Dictionary<string, StepHistory>();

    public StepCounterController()
    {
    }

    //singleton
    public static StepCounterController Instance
    {
        get
        {
            if (mStepCounterController == null)
            {
                mStepCounterController = new StepCounterController();
            }
            return mStepCounterController;
        }
    }

    public Dictionary<string, StepHistory> Historys
    {
        get
        {
            return historys;
        }
    }

    /// <summary>
    /// An existing day gets the count appended to its list; the fresh StepHistory is used only for
    /// a new key, so each call adds one more entry.
    /// </summary>
    public void record(String datetime, int count)
    {
        StepHistory record = new StepHistory();

        if(historys.ContainsKey(datetime))
        {
            record = historys[datetime];
            record.addRecord(count);
        }else
        {
            record.addRecord(count);
            historys.Add(datetime, record);
        }
    }

    /// <summary>
    /// Returns the sum of every count stored under the key, or 0 when the key is absent.
    /// </summary>
    public int findRecod(String dateTime)
    {
        StepHistory retVal = new StepHistory();

        if (historys.TryGetValue(dateTime,out retVal))
        {
            return retVal.SumStep();
        }

        return 0;
    }

    public static bool isReady()
    {
        return true;
    }

    public void saveRecord()
    {
        if(DonkuRunnerNative.Instance.IsStarted)
        { 
            // The key comes from ToShortDateString in the current culture, so findRecod must be
            // given a string built the same way.
            record(DateTime.Now.ToShortDateString(), DonkuRunnerNative.Instance.Steps);
        }
    }
}
