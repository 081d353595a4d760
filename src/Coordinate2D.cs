using System;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// 2차원 격자 좌표
/// </summary>
[Serializable]
public struct Coordinate2D : IFormattable, IEquatable<Coordinate2D>
{
	///<summary>(0, 0)</summary>
	public static readonly Coordinate2D zero = new Coordinate2D(0, 0);

	///<summary>x좌표</summary>
	public readonly int x;
	///<summary>y좌표</summary>
	public readonly int y;

	/// <summary>2D 격자 좌표 생성</summary>
	public Coordinate2D(int x, int y)
	{
		this.x = x;
		this.y = y;
	}

	string IFormattable.ToString(string format, IFormatProvider formatProvider)
	{
		// Explicit implementation, so it is reached through an IFormattable reference or a format
		// string such as "{0:D3}", and the format applies to each component.
		return string.Format("({0}, {1})", x.ToString(format, formatProvider), y.ToString(format, formatProvider));
	}

	///<summary>격자 거리(|x| + |y|)</summary>
	public int GridMagnitude
	{
		// Manhattan distance: (-2, 3) gives 5.
		get { return Math.Abs(x) + Math.Abs(y); }
	}

	/// <summary>좌우 반전</summary>
	public Coordinate2D HorizontalFlipped
	{
		get { return new Coordinate2D(-x, y); }
	}

	/// <summary>원점으로부터의 거리</summary>
	public float Magnitude
	{
		// The squares are summed in int, so the result is exact only while x*x + y*y fits in an
		// int.
		get { return (float)Math.Sqrt(x * x + y * y); }
	}

	///<summary>상하 반전</summary>
	public Coordinate2D VerticalFlipped
	{
		get { return new Coordinate2D(x, -y); }
	}

	/// <summary>격자 채우기 열거자</summary>
	/// <param name="start">시작하는 지점</param>
	/// <param name="size">채우는 크기</param>
	public static IEnumerable<Coordinate2D> FillGrids(Coordinate2D start, Coordinate2D size)
	{
		// This is an iterator, so the size check runs on the first MoveNext, not at the call. A
		// zero size yields nothing.
		if (size.x < 0 || size.y < 0)
		{
			throw new ArgumentOutOfRangeException("size");
		}
		// Row-major order: every x of a row comes before the next y. Size (2, 2) from (0, 0)
		// yields (0,0), (1,0), (0,1), (1,1).
		for (int y = 0; y < size.y; ++y)
		{
			for (int x = 0; x < size.x; ++x)
			{
				yield return start + new Coordinate2D(x, y);
			}
		}
	}

	///<inheritdoc cref="FillGrids(Coordinate2D, Coordinate2D)"/>
	public static IEnumerable<Coordinate2D> FillGrids(FarmRegion region)
	{
		return FillGrids(region.min, region.size);
	}

	/// <summary>점 좌표에서 사각 영역 사이의 거리</summary>
	public static float GetMagnitudeToRect(Coordinate2D from, Coordinate2D rectMin, Coordinate2D rectMax)
	{
		// Clamping gives the nearest cell of the rect, so points inside return 0. From (5, 0) to
		// (0,0)-(2,2) the offset is (-3, 0), so the distance is 3.
		return new Coordinate2D(Clamp(from.x, rectMin.x, rectMax.x) - from.x, Clamp(from.y, rectMin.y, rectMax.y) - from.y).Magnitude;
	}

	/// <summary>점 좌표에서 사각 영역 사이의 거리</summary>
	public static float GetMagnitudeToRect(Coordinate2D from, FarmRegion region)
	{
		return GetMagnitudeToRect(from, region.min, region.max);
	}

	/// <summary>영역 내 좌표 중 지정 좌표에서 가장 가까운 좌표</summary>
	/// <returns>영역 내 지정 좌표에서 가장 가까운 좌표</returns>
	public static Coordinate2D GetClosestCoord(Coordinate2D coord, FarmRegion region)
	{
		return new Coordinate2D(Clamp(coord.x, region.xMin, region.xMax), Clamp(coord.y, region.yMin, region.yMax));
	}

	/// <summary>두 점을 잇는 사각형의 최대 최소 가져오기</summary>
	public static void GetRect(Coordinate2D point1, Coordinate2D point2, out Coordinate2D min, out Coordinate2D max)
	{
		FarmRegion rect = new FarmRegion(point1, point2);
		min = rect.min;
		max = rect.max;
	}

	/// <summary>두 좌표가 같은지 여부</summary>
	public override bool Equals(object obj)
	{
		return obj is Coordinate2D ? Equals((Coordinate2D)obj) : false;
	}

	/// <summary>두 좌표가 같은지 여부</summary>
	public bool Equals(Coordinate2D other)
	{
		return x == other.x && y == other.y;
	}

	/// <summary>해시코드</summary>
	public override int GetHashCode()
	{
		// * binds tighter than ^, so each step is (hash * 23) ^ component. It uses the same fields
		// as Equals, so equal coordinates hash equal.
		int hash = 17;
		hash = hash * 23 ^ x.GetHashCode();
		hash = hash * 23 ^ y.GetHashCode();
		return hash;
	}

	/// <summary>회전 상태</summary>
	/// <param name="quadrant">돌릴 수 (0은 회전 없음, 90 * 양수만큼 시계방향: (x, y) -> (y, -x), 90 * 음수만큼 반시계방향: (x, y) -> (-y, x)</param>
	/// <returns>회전 상태</returns>
	public Coordinate2D GetRotated(int quadrant)
	{
		// C# % keeps the sign of the dividend, so adding 4 folds negatives in: -1 becomes 3, and 5
		// becomes 1.
		switch ((quadrant % 4 + 4) % 4)
		{
			case 1:
				// Clockwise: (1, 0) -> (0, -1).
				return new Coordinate2D(this.y, -this.x);
			case 2:
				return new Coordinate2D(-this.x, -this.y);
			case 3:
				// Counterclockwise: (1, 0) -> (0, 1).
				return new Coordinate2D(-this.y, this.x);
		}
		return this;
	}

	/// <summary>기준점 기준으로 90도 회전</summary>
	/// <param name="quadrant">돌릴 수 (0은 회전 없음, 90 * 양수만큼 시계방향, 90 * 음수만큼 반시계방향)</param>
	/// <param name="origin">기준 좌표</param>
	/// <returns>기준 좌표 기준으로 회전한 좌표</returns>
	public Coordinate2D GetRotated(int quadrant, Coordinate2D origin)
	{
		switch ((quadrant % 4 + 4) % 4)
		{
			case 1:
				// The offset from origin is rotated clockwise and origin is added back. Origin (1,
				// 1) and point (2, 1) give (1, 0).
				return new Coordinate2D(y - origin.y + origin.x, origin.x + origin.y - x);
			case 2:
				// Point reflection through origin.
				return new Coordinate2D(origin.x * 2 - x, origin.y * 2 - y);
			case 3:
				// Counterclockwise about origin. Origin (1, 1) and point (2, 1) give (1, 2).
				return new Coordinate2D(origin.x + origin.y - y, x - origin.x + origin.y);
		}
		return this;
	}
	
	/// <summary>사각 영역과 겹치는지 여부</summary>
	public bool Overlaps(Coordinate2D min, Coordinate2D max)
	{
		// Both bounds are inclusive. If min exceeds max on an axis, the result is false.
		return x >= min.x && x <= max.x && y >= min.y && y <= max.y;
	}

	/// <summary>문자열화</summary>
	public override string ToString()
	{
		return string.Format("({0}, {1})", this.x, this.y);
	}

	/// <summary>범위 내로 조정</summary>
	private static int Clamp(int v, int min, int max)
	{
		return v < min ? min : (v > max ? max : v);
	}

	/// <summary>
	/// The scalar applies to both axes. Expand uses this to move min down.
	/// </summary>
	public static Coordinate2D operator -(Coordinate2D lhs, int rhs)
	{
		return new Coordinate2D(lhs.x - rhs, lhs.y - rhs);
	}

	public static Coordinate2D operator -(Coordinate2D lhs, Coordinate2D rhs)
	{
		return new Coordinate2D(lhs.x - rhs.x, lhs.y - rhs.y);
	}

	public static Coordinate2D operator -(Coordinate2D rhs)
	{
		return new Coordinate2D(-rhs.x, -rhs.y);
	}

	public static bool operator !=(Coordinate2D lhs, Coordinate2D rhs)
	{
		return !lhs.Equals(rhs);
	}

	public static Coordinate2D operator *(Coordinate2D lhs, int rhs)
	{
		return new Coordinate2D(lhs.x * rhs, lhs.y * rhs);
	}

	public static Coordinate2D operator *(Coordinate2D lhs, Coordinate2D rhs)
	{
		return new Coordinate2D(lhs.x * rhs.x, lhs.y * rhs.y);
	}

	public static Coordinate2D operator /(Coordinate2D lhs, int rhs)
	{
		// Integer division truncates toward zero: (-3, 5) / 2 is (-1, 2). A zero divisor throws
		// DivideByZeroException.
		return new Coordinate2D(lhs.x / rhs, lhs.y / rhs);
	}

	public static Coordinate2D operator /(Coordinate2D lhs, Coordinate2D rhs)
	{
		return new Coordinate2D(lhs.x / rhs.x, lhs.y / rhs.y);
	}

	public static Coordinate2D operator +(Coordinate2D lhs, int rhs)
	{
		return new Coordinate2D(lhs.x + rhs, lhs.y + rhs);
	}

	public static Coordinate2D operator +(Coordinate2D lhs, Coordinate2D rhs)
	{
		return new Coordinate2D(lhs.x + rhs.x, lhs.y + rhs.y);
	}

	public static Coordinate2D operator +(Coordinate2D rhs)
	{
		return rhs;
	}

	public static bool operator ==(Coordinate2D lhs, Coordinate2D rhs)
	{
		return lhs.Equals(rhs);
	}
}
