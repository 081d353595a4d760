/*
 * Represents a geographic point as longitude and latitude in degrees. Every write goes through
 * InternalSetCoord, which keeps longitude in (-180, 180] and latitude in [-90, 90]. The spherical
 * helpers convert to radians and compute three things for a caller-given sphere radius: a
 * destination point, an initial bearing and a great-circle distance. The arithmetic operators
 * combine components and then renormalize, and equality compares the stored doubles exactly.
 */
using System;
using UnityEngine;

public struct GeoPoint
	: IEquatable<GeoPoint>
{
	public static readonly GeoPoint Zero;

	private double longitude;
	private double latitude;

	/// <summary>
	/// C# requires both fields to be assigned before a struct constructor may call an instance
	/// method, so the raw values are stored first and then normalized.
	/// </summary>
	public GeoPoint(double longitude, double latitude) {
		this.longitude = longitude;
		this.latitude = latitude;
		InternalSetCoord(true, true, longitude, latitude);
	}

	public double Latitude {
		get { return latitude; }
		// A latitude past a pole also moves longitude. For example, setting 100 gives latitude 80
		// and shifts longitude by 180.
		set { InternalSetCoord(false, true, 0, value); }
	}

	public double Longitude {
		get { return longitude; }
		set { InternalSetCoord(true, false, value, 0); }
	}

	public override bool Equals(object obj) {
		return obj is GeoPoint && Equals((GeoPoint)obj);
	}

	public bool Equals(GeoPoint other) {
		return longitude == other.longitude && latitude == other.latitude;
	}

	public override int GetHashCode() {
		int hashCode = 17;
		hashCode = hashCode * 23 + longitude.GetHashCode();
		hashCode = hashCode * 23 + latitude.GetHashCode();

		return hashCode;
	}

	public override string ToString() {
		// The hemisphere tests are strict, so a zero latitude prints 'S' and a zero longitude
		// prints 'W'.
		return string.Format("{{{0} {1}, {2} {3}}}", DegToDMS(Math.Abs(latitude)), latitude > 0 ? 'N' : 'S',
				DegToDMS(Math.Abs(longitude)), longitude > 0 ? 'E' : 'W');
	}

	/// <summary>
	/// Distance and radius must use the same unit. Bearing is applied in radians, unlike the degree
	/// coordinates, and the result is normalized by the constructor.
	/// </summary>
	public GeoPoint GetOffset(double distance, double bearing, double radius) {
		double latitude = this.latitude * Math.PI / 180;
		double longitude = this.longitude * Math.PI / 180;
		
		double ratio = distance / radius;
		
		
		double sinRatio = Math.Sin(ratio);
		double cosRatio = Math.Cos(ratio);
		
		double sinLatitude = Math.Sin(latitude);
		double cosLatitude = Math.Cos(latitude);
		
		double computedLatitude = Math.Asin(sinLatitude * cosRatio + cosLatitude * sinRatio * Math.Cos(bearing));
		double computedLongitude = longitude + Math.Atan2(Math.Sin(bearing) * sinRatio * cosLatitude
				, cosRatio - sinLatitude * Math.Sin(computedLatitude));

		return new GeoPoint(computedLongitude * 180 / Math.PI, computedLatitude * 180 / Math.PI);
	}

	/// <summary>
	/// Atan2 yields the initial bearing in [-180, 180] degrees clockwise from north, not 0 to 360.
	/// </summary>
	public double GetBearingTo(GeoPoint toCoord) {
		double lat1 = latitude * Math.PI / 180;
		double lat2 = toCoord.latitude * Math.PI / 180;
		double long1 = longitude * Math.PI / 180;
		double long2 = toCoord.longitude * Math.PI / 180;

		double dLon = (long2 - long1);
		double y = Math.Sin(dLon) * Math.Cos(lat2);
		double x = Math.Cos(lat1) * Math.Sin(lat2) - Math.Sin(lat1) * Math.Cos(lat2) * Math.Cos(dLon);
		double result = Math.Atan2(y, x);
		return (result * 180 / Math.PI);
	}

	/// <summary>
	/// Haversine formula: the result is in the radius's unit, and identical points give 0.
	/// </summary>
	public static double Distance(GeoPoint coord1, GeoPoint coord2, double radius) {
		double lat1 = coord1.latitude * Math.PI / 180;
		double lat2 = coord2.latitude * Math.PI / 180;
		double long1 = coord1.longitude * Math.PI / 180;
		double long2 = coord2.longitude * Math.PI / 180;

		double dLat = Math.Sin((lat2 - lat1) / 2);
		double dLon = Math.Sin((long2 - long1) / 2);

		double normal = dLat * dLat + Math.Cos(lat1) * Math.Cos(lat2) * dLon * dLon;
		return radius * 2 * Math.Atan2(Math.Sqrt(normal), Math.Sqrt(1 - normal));
	}

	void InternalSetCoord(bool hasLongitude, bool hasLatitude, double newLongitude, double newLatitude) {
		if (hasLongitude)
			longitude = newLongitude;
		if (hasLatitude) {
			latitude = NormalizeAngle(newLatitude);

			// Folds latitude over a pole. For example, a normalized 100 becomes 180 - 100 = 80,
			// and the longitude moves to the opposite meridian.
			if (latitude < -90) {
				latitude = -180 - latitude;
				longitude = NormalizeAngle(longitude + 180);
			} else if (latitude > 90) {
				latitude = 180 - latitude;
				longitude = NormalizeAngle(longitude + 180);
			}
		}
		// Longitude is normalized after any pole fold. When only latitude is set, the fold has
		// already normalized it.
		if (hasLongitude)
			longitude = NormalizeAngle(longitude);
	}

	/// <summary>
	/// Maps any angle into (-180, 180]. For example, -180 % 360 = -180, +360 gives 180, and it is
	/// kept. For 0, +360 gives 360, and -360 gives 0.
	/// </summary>
	static double NormalizeAngle(double angle) {
		angle = angle % 360;

		if (angle <= 0)
			angle += 360;
		if (angle > 180)
			angle -= 360;

		return angle;
	}

	static string DegToDMS(double deg) {
		double degree = Math.Floor(deg);
		double degM = (deg - degree) * 60;
		double minute = Math.Floor(degM);
		double second = (degM - minute) * 60;
		// These checks carry a rounded 60 seconds or 60 minutes into the next unit.
		if (second >= 60) {
			minute++;
			second -= 60;
		}
		if (minute >= 60) {
			degree++;
			minute -= 60;
		}
		return string.Format("{0}° {1}' {2:0.##}\"", degree, minute, second);
	}

	public static GeoPoint operator +(GeoPoint lhs, GeoPoint rhs) {
		// lhs is a copy, so changing it returns a new value. Sums are normalized, so latitudes 60
		// + 40 give 80 with longitude shifted by 180.
		lhs.InternalSetCoord(true, true, lhs.longitude + rhs.longitude, lhs.latitude + rhs.latitude);
		return lhs;
	}

	public static GeoPoint operator -(GeoPoint lhs, GeoPoint rhs) {
		lhs.InternalSetCoord(true, true, lhs.longitude - rhs.longitude, lhs.latitude - rhs.latitude);
		return lhs;
	}

	public static GeoPoint operator +(GeoPoint rhs) {
		return rhs;
	}

	public static GeoPoint operator -(GeoPoint rhs) {
		rhs.InternalSetCoord(true, true, -rhs.longitude, -rhs.latitude);
		return rhs;
	}

	public static bool operator !=(GeoPoint lhs, GeoPoint rhs) {
		return !lhs.Equals(rhs);
	}

	public static bool operator ==(GeoPoint lhs, GeoPoint rhs) {
		return lhs.Equals(rhs);
	}
}
