/*
 * Holds the player's name, sex, age group, height and weight, plus running totals for steps,
 * distance, calories and raised count, and converts them to and from a flat JSON object. The
 * creation time is kept as a Unix-time long and only turned into a DateTime inside CreateDate.
 * ToJSONObject and Parse use the same ten keys, so a saved profile reads back field for field.
 */
using LitJson;
using System;

public class PlayerProfile
{
	private string _name;
	private int _sex;
	private int _ageGroup;
	private float _height;
	private float _weight;
	private float _totalStepCount;
	private float _totalRun;
	private float _totalCaloriesBurned;
	private long _createDate;
	private float _totalDonkuRased;
	
	public OnPlayerProfileChange OnPlayerProfileChangedEvent;
	
	/// <summary>
	/// Blank profile. ageGroup starts at 1 and the creation time is stamped from the local clock.
	/// </summary>
	public PlayerProfile ()
	{
		_name = string.Empty;
		_sex = 0;
		_ageGroup = 1;
		_height = 0;
		_weight = 0;
		_totalStepCount = 0;
		_totalRun = 0;
		_totalCaloriesBurned = 0;
		
		_createDate = DateTimeHelper.ToUnixTime (DateTime.Now);
		
		_totalDonkuRased = 0;
	}
	
	/// <summary>
	/// An empty or null string skips Parse, so every field keeps its C# default: name null,
	/// ageGroup 0 and createDate 0, unlike the parameterless constructor.
	/// </summary>
	public PlayerProfile (string json)
	{
		Parse (json);
	}
	
	public PlayerProfile (JsonData jsonData)
	{
		Parse (jsonData);
	}
	
	/// <summary>
	/// Totals start at zero and the creation time is stamped now.
	/// </summary>
	public PlayerProfile (string name, int sex, int age, float h, float w)
	{
		_name = name;
		_sex = sex;
		_ageGroup = age;
		_height = h;
		_weight = w;
		_totalStepCount = 0;
		_totalRun = 0;
		_totalCaloriesBurned = 0;
		
		_createDate = DateTimeHelper.ToUnixTime (DateTime.Now);
		
		_totalDonkuRased = 0;
	}
	
	public string Name
	{
		get { return _name; }
		set { _name = value; }
	}
	
	public int Sex
	{
		get { return _sex; }
		set { _sex = value; }
	}
	
	public int AgeGroup
	{
		get { return _ageGroup; }
		set { _ageGroup = value; }
	}
	
	public float Height
	{
		get { return _height; }
		set { _height = value; }
	}
	
	public float Weight
	{
		get { return _weight; }
		set { _weight = value; }
	}
	
	public float TotalStepCount
	{
		get { return _totalStepCount; }
		set { _totalStepCount= value; }
	}
	
	public float TotalRun
	{
		get { return _totalRun; }
		set { _totalRun= value; }
	}
	
	public float TotalCaloriesBurned
	{
		get { return _totalCaloriesBurned; }
		set { _totalCaloriesBurned= value; }
	}
	
	/// <summary>
	/// Converted on every read and write, so only the long value is stored or serialized.
	/// </summary>
	public DateTime CreateDate
	{
		get { return DateTimeHelper.FromUnixTime (_createDate); }
		set { _createDate = DateTimeHelper.ToUnixTime (value); }
	}

	public float TotalDonkuRased
	{
		get { return _totalDonkuRased; }
		set { _totalDonkuRased = value; }
	}
	
	public JsonData ToJSONObject ()
	{
		JsonData node = new JsonData ();
		
		node["name"] = _name;
		node["ageGroup"] = _ageGroup;
		node["sex"] = _sex;
		node["weight"] = _weight;
		node["height"] = _height;
		node["totalStepCount"] = _totalStepCount;
		node["totalRun"] = _totalRun;
		node["totalCaloriesBurned"] = _totalCaloriesBurned;
		// Written as the raw long, which is what Parse reads back with AsInt64.
		node["createDate"] = _createDate;
		node["totalDonkuRased"] = _totalDonkuRased;
		
		return node;
	}
	
	public string ToJSONString ()
	{
		return ToJSONObject ().ToJson ();
	}
	
	public void Parse (string json)
	{
		// Leaves the object unchanged for empty input instead of handing an empty string to the
		// JSON reader.
		if(string.IsNullOrEmpty(json))
		{
			return;
		}

		Parse (JsonMapper.ToObject (json));
	}
	
	/// <summary>
	/// Overwrites every field from the node's children and keeps no earlier value. Key names must
	/// stay equal to those in ToJSONObject.
	/// </summary>
	public void Parse (JsonData root) {
		_name = root.GetChild("name").AsString(string.Empty);
		_ageGroup = root.GetChild( "ageGroup" ).AsInt32();
		_sex = root.GetChild( "sex" ).AsInt32();
		_weight = root.GetChild( "weight" ).AsSingle();
		_height = root.GetChild( "height" ).AsSingle();
		_totalStepCount = root.GetChild( "totalStepCount" ).AsSingle();
		_totalRun = root.GetChild( "totalRun" ).AsSingle();
		_totalCaloriesBurned = root.GetChild( "totalCaloriesBurned" ).AsSingle();
		_createDate = root.GetChild( "createDate" ).AsInt64();
		_totalDonkuRased = root.GetChild("totalDonkuRased").AsSingle();
	}
}
