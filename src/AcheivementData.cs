/*
 * Holds one achievement's fixed definition. The id, name, description, category, type,
 * per-completion reward and order are set once in the constructor and are only read afterwards.
 * Optional extra settings are parsed from a JSON object and kept as string pairs, which other
 * achievement code reads by key.
 */
using System.Collections.Generic;
using SimpleJSON;

public class AcheivementData
{
    private readonly Dictionary<string, string> additionalDatas = new Dictionary<string, string>();
    private bool isAchievement;
    private int id;
    private string name;
    private string description;
    private int category;
    private int type;
    private int reward;
    private int order;

    public AcheivementData(int id, string name, string description, int category, int type, int reward, int order, string rawJsonData = null)
    {
        this.id = id;
        this.name = name;
        this.description = description;
        this.category = category;
        this.type = type;
        this.reward = reward;
        this.order = order;

        // A null or empty JSON string skips parsing and leaves the extra settings empty.
        if (string.IsNullOrEmpty(rawJsonData) == false)
        {
            var json = JSONNode.Parse(rawJsonData);
            var datas = json.AsObject;
            foreach (var key in datas)
            {
                // Each member's string value is stored under its key, and a repeated key keeps the
                // last value.
                additionalDatas[key.Key] = key.Value.Value;
            }
        }
    }

    public bool IsArchivement
    {
        get
        {
            return isAchievement;
        }
    }

    public int Id
    {
        get
        {
            return id;
        }
    }

    public string Name
    {
        get
        {
            return name;
        }
    }

    public string Description
    {
        get
        {
            return description;
        }
    }

    public int Category
    {
        get
        {
            return category;
        }
    }

    public int Type
    {
        get
        {
            return type;
        }
    }

    public int RewardPerEach
    {
        get
        {
            return reward;
        }
    }

    public int Order
    {
        get
        {
            return order;
        }
    }

    public Dictionary<string, string> AdditionalDatas
    {
        get
        {
            return additionalDatas;
        }
    }

    public string GetData(string key)
    {
        string result;
        // A missing key yields string.Empty instead of throwing, so callers cannot tell an absent
        // key from an empty value.
        return additionalDatas.TryGetValue(key, out result) ? result : string.Empty;
    }
}
