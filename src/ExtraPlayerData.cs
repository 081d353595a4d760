/*
 * Keeps small pieces of per-player progress and turns them into and out of a LitJson object:
 * tutorial completion flags, tips already seen, the last tip and its time, and a Plinko spend
 * counter. ToJSONObject also writes the step history held by StepCounterController.Instance, and
 * parse merges stored history back into that same shared dictionary, so that data lives outside
 * this class. parse only overwrites fields whose keys are present. It appends tips to the existing
 * list, so parsing twice into one instance adds them again.
 */
using System.Collections.Generic;
using LitJson;

//Mini game data
public class ExtraPlayerData
{
    #region data

    //Tutorial
    private bool[] _tutorialCheckList = new bool[(int) McDef.TutorialId.total];

    //Achievement
    Dictionary<int, bool> _gameAchievement = new Dictionary<int, bool>();

    /// <summary>
    /// Ids of tips already marked done; SetTipsDone keeps each id once, while parse appends stored
    /// ids without that check.
    /// </summary>
    List<int> _tipsCheckList = new List<int>();

    long _lastTipTime;
    /// <summary>
    /// Starts at -1, which a fresh instance and any data lacking LastTipsId keep.
    /// </summary>
    int _lastTipId = -1;

    int _spentPlinko = 0;


    #endregion

    public ExtraPlayerData()
    {
    
    }

    /// <summary>
    /// Builds the data from a JSON string; the bool returned by parse is dropped.
    /// </summary>
    public ExtraPlayerData(string data)
    {
        parse(data);
    }

    public JsonData ToJSONObject()
    {
        JsonData root = new JsonData();
        JsonData jd = new JsonData();
        jd.SetJsonType(JsonType.Array);

        // Writes one {idx, done} entry for every tutorial id, false ones included, so the array
        // length equals McDef.TutorialId.total.
        for (int i = 0; i < this._tutorialCheckList.Length; ++i)
        {
            JsonData item = new JsonData();
            item["idx"] = i;
            item["done"] = this._tutorialCheckList[i];
            jd.Add(item);
        }
        root["checkList"] = jd;

        JsonData jd2 = new JsonData();
        jd2.SetJsonType(JsonType.Array);

        // Each history is saved as its date key and its summed step count, so each date is
        // flattened to one number.
        foreach (var history in StepCounterController.Instance.Historys)
        {
            JsonData item = new JsonData();
            item["date"] = history.Key;
            item["count"] = history.Value.SumStep();
            jd2.Add(item);
        }

        root["StepHistory"] = jd2;

        // Round-trips the list through a JSON string to get a JsonData array of ints.
        root["TipsList"] = JsonMapper.ToObject(JsonMapper.ToJson(_tipsCheckList));
        root["LastTipsId"] = _lastTipId;
        root["LastTipTime"] = _lastTipTime;
        root["SpentPlinko"] = _spentPlinko;
        return root;
    }

    public string ToJSONString()
    {
        return ToJSONObject().ToJson();
    }

    public bool parse(string data)
    {
        return parse(JsonMapper.ToObject(data));
    }

    public bool parse(JsonData root)
    {
        JsonData checkList;
        if (root.TryGetChild("checkList", out checkList))
        {
            foreach (JsonData item in root["checkList"])
            {
                // idx is used directly as an array index, so a stored value outside 0 to total-1
                // throws IndexOutOfRangeException; a missing idx falls back to 0.
                int idx = item.GetChild("idx").AsInt32(0);
                bool done = item.GetChild("done").AsBoolean(false);
                this._tutorialCheckList[idx] = done;
            }
        }

        JsonData stepHistory;
        if (root.TryGetChild("StepHistory", out stepHistory))
        {
            foreach (JsonData item in root["StepHistory"])
            {
                var histories = StepCounterController.Instance.Historys;
                var date = item.GetChild("date").AsString(string.Empty);
                var count = item.GetChild("count").AsInt32(0);

                // An existing date gets the stored count through addRecord alongside what it
                // already holds; an unknown date gets a new StepHistory with that one record,
                // keyed by its date.
                if (histories.ContainsKey(date))
                {
                    histories[date].dateTime = date;
                    histories[date].addRecord(count);
                }
                else
                {
                    var history = new StepHistory();
                    history.dateTime = date;
                    history.addRecord(count);
                    histories.Add(history.dateTime, history);
                }
            }
        }

        JsonData temp = null;
        if (root.TryGetChild("TipsList", out temp))
        {
            foreach (JsonData item in temp)
            {
                this._tipsCheckList.Add(item.AsInt32());
            }
        }

        // The out value is only thrown away here. The value is read again with
        // GetChild.
        if (root.TryGetChild("LastTipsId", out JsonData _))
        {
            // Missing keys leave current values untouched, so a fresh instance keeps -1, 0 and 0.
            this._lastTipId = root.GetChild("LastTipsId").AsInt32(0);
        }

        if (root.TryGetChild("LastTipTime", out JsonData _))
        {
            this._lastTipTime = root.GetChild("LastTipTime").AsInt64(0);
        }

        if (root.TryGetChild("SpentPlinko", out JsonData _))
        {
            this._spentPlinko = root.GetChild("SpentPlinko").AsInt32(0);
        }

        // Returns true whenever it reaches the end; nothing reports absent sections.
        return true;
    }

    /// <summary>
    /// CheckList변경
    /// </summary>
    /// <param name="type">Type of change</param>
    /// <param name="isDone">True false</param>
    public void SetTutorialDone(McDef.TutorialId type, bool isDone = true)
    {
        // Passing TutorialId.total indexes one past the array and throws IndexOutOfRangeException.
        this._tutorialCheckList[(int) type] = isDone;
    }

    public bool GetTutorialDone(McDef.TutorialId type)
    {
        // total is the array size, not a tutorial, so it reports false instead of indexing past
        // the end.
        if (type != McDef.TutorialId.total)
            return _tutorialCheckList[(int) type];
        else
            return false;
    }

    public Dictionary<int, bool> GetGameAchievement()
    {
        // Returns the live dictionary; it is neither written by ToJSONObject nor read by parse.
        return this._gameAchievement;
    }

    public void SetTipsDone(int id)
    {
        if (!this._tipsCheckList.Contains(id))
            this._tipsCheckList.Add(id);
    }

    public List<int> GetTipsCheckList()
    {
        // Returns the live list, so additions made through it skip the duplicate check.
        return this._tipsCheckList;
    }

    public long LastTipTime
    {
        get { return _lastTipTime; }
        set { this._lastTipTime = value; }
    }

    public int LastTipId
    {
        get { return _lastTipId; }
        set { this._lastTipId = value; }
    }

    public void CleanTipCheckList()
    {
        // Empties the tip list without touching LastTipId or LastTipTime.
        this._tipsCheckList.Clear();
    }

    public int SpentPlinko
    {
        get { return this._spentPlinko; }
        set { this._spentPlinko = value; }
    }
}
