using System;
using System.Globalization;
using Core.System;
using LitJson;

// The ranges a food, crop or facility adds to a pet and the player. The JSON columns hold
// "min,max" (or one value) strings under the personality names of StaticDataManager.defaultAttr
// (openness = creativity, conscientiousness = leadership, extraversion = sociability,
// agreeableness = kindness, neuroticism = endurance) and under stamina, strength, agility, xp,
// money and gem. Other keys are pet-status effects this class does not carry.
public class McBuff
{
    public Range Creativity { get; set; }
    public Range Leadership { get; set; }
    public Range Sociability { get; set; }
    public Range Kindness { get; set; }
    public Range Endurance { get; set; }
    public Range Stamina { get; set; }
    public Range Strengh { get; set; }
    public Range Agility { get; set; }
    public Range Xp { get; set; }
    public Range Money { get; set; }
    public Range Gem { get; set; }

    public McBuff()
    {
    }

    public McBuff(string json)
    {
        JsonData data = JsonMapper.ToObject(json);
        Creativity = Read(data, "openness");
        Leadership = Read(data, "conscientiousness");
        Sociability = Read(data, "extraversion");
        Kindness = Read(data, "agreeableness");
        Endurance = Read(data, "neuroticism");
        Stamina = Read(data, "stamina");
        Strengh = Read(data, "strength");
        Agility = Read(data, "agility");
        Xp = Read(data, "xp");
        Money = Read(data, "money");
        Gem = Read(data, "gem");
    }

    static Range Read(JsonData data, string key)
    {
        if (!data.ContainsKey(key))
            return Range.zero;
        float[] v = Array.ConvertAll(data[key].ToString().Split(','), s => float.Parse(s, CultureInfo.InvariantCulture));
        return new Range(v[0], v[v.Length - 1]);
    }
}
