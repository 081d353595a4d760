/*
 * A value type holding one location reading (coordinate, altitude, accuracies and a UTC time) with
 * settable properties. Unity's LocationInfo exposes its values read-only. Every constructor chains
 * down to the five-argument one. The implicit conversion lets a LocationInfo such as
 * Input.location.lastData be assigned directly. Constructors take latitude before longitude, while
 * GeoPoint is built as longitude then latitude.
 */
using System;
using UnityEngine;

public struct MutableLocationInfo
{
	/// <summary>
	/// Time is stored as a DateTime; timestamp converts it to and from Unix seconds on each access.
	/// </summary>
	private GeoPoint coordinate;
	private float alt;
	private float hAccuracy;
	private float vAccuracy;
	private DateTime dateTime;
	
	// Constructors
	public MutableLocationInfo(float latitude, float longitude) 
		: this(latitude, longitude, 0f)
	{
	}

	/// <summary>
	/// Constructors without a time argument stamp the reading with the current UTC time.
	/// </summary>
	public MutableLocationInfo(float latitude, float longitude, float altitude)
		: this(DateTime.UtcNow, new GeoPoint(longitude, latitude), altitude, 0f, 0f)
	{
	}
	
	public MutableLocationInfo(float latitude, float longitude, float altitude, float horzontalAccuracy, float verticalAccuracy)
		: this(DateTime.UtcNow, new GeoPoint(longitude, latitude), altitude, horzontalAccuracy, verticalAccuracy)
	{
	}
	
	/// <summary>
	/// Treats timestamp as Unix seconds, the form Unity's LocationInfo.timestamp uses.
	/// </summary>
	public MutableLocationInfo(double timestamp, float latitude, float longitude, float altitude, float horizontalAccuracy, float verticalAccuracy)
		: this(DateTimeHelper.FromUnixTime(timestamp), new GeoPoint(longitude, latitude), altitude, horizontalAccuracy, verticalAccuracy)
	{
	}
	
	public MutableLocationInfo(DateTime datetime, GeoPoint coord, float altitude, 
	                           float horizontalAccuracy, float verticalAccuracy)
	{
		dateTime = datetime;
		coordinate = coord;
		alt = altitude;
		hAccuracy = horizontalAccuracy;
		vAccuracy = verticalAccuracy;
	}

	// Properties
	public double timestamp
	{
		// Every read converts dateTime again, so comparisons such as FragmentManager's timestamp
		// check work on doubles.
		get { return DateTimeHelper.ToUnixTimeFloat(dateTime); }
		set { dateTime = DateTimeHelper.FromUnixTime(value); }
	}
	
	public DateTime time
	{
		get { return dateTime; }
		set { dateTime = value; }
	}

	public float latitude
	{
		// Stored as whatever GeoPoint holds and cast to float on read.
		get { return (float)coordinate.Latitude; }
		set { coordinate.Latitude = value; }
	}

	public float longitude
	{
		get { return (float)coordinate.Longitude; }
		set { coordinate.Longitude = value; }
	}

	public GeoPoint coord
	{
		get { return coordinate; }
		set { coordinate = value; }
	}
	
	public float altitude
	{
		get { return alt; }
		set { alt = value; }
	}

	public float horizontalAccuracy
	{
		get { return hAccuracy; }
		set { hAccuracy = value; }
	}

	public float verticalAccuracy
	{
		get { return vAccuracy; }
		set { vAccuracy = value; }
	}

	/// <summary>
	/// Copies all six values, sending the timestamp through the Unix-time constructor.
	/// </summary>
	public static implicit operator MutableLocationInfo(LocationInfo locationInfo)
	{
		return new MutableLocationInfo(
			locationInfo.timestamp, locationInfo.latitude, locationInfo.longitude, 
			locationInfo.altitude, locationInfo.horizontalAccuracy, locationInfo.verticalAccuracy);
	}
}
