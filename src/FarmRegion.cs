using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// 평면상 정수 격자 영역 구조체<br />
/// 음의 길이 지원<br />
/// 정규화됨: w > 0, h > 0<br />
/// 빈 영역: w == 0 || h == 0<br />
/// 음수: w < 0 || h < 0
/// </summary>
[Serializable]
public struct FarmRegion : IFormattable, IEquatable<FarmRegion>
{
	/// <summary>
	/// x, y is the anchor cell. With a negative length the cells run back from it: x = 5, w = -3
	/// covers 3..5. The fields are public and object initializers skip Normalize, so w and h may
	/// still be negative.
	/// </summary>
	public int x;
	public int y;
	public int w;
	public int h;

	public FarmRegion(int x, int y, int w, int h)
	{
		this.x = x;
		this.y = y;
		this.w = w;
		this.h = h;
		// Negative lengths are folded into a positive length with a moved anchor.
		Normalize();
	}

	/// <summary>
	/// Both points are inclusive corners: (0, 0) and (2, 1) give w = 3, h = 2.
	/// </summary>
	public FarmRegion(Coordinate2D point1, Coordinate2D point2)
		: this(point1.x, point1.y, InclusiveLength(point1.x, point2.x), InclusiveLength(point1.y, point2.y))
	{
	}

	/// <summary>중점 좌표</summary>
	public Coordinate2D center
	{
		get
		{
			// Integer division picks the upper middle cell for even lengths: x = 0, w = 4 gives
			// center x 2.
			return new Coordinate2D(x + w / 2, y + h / 2);
		}
		set
		{
			// Signs are dropped before x and y are recomputed, so the region keeps its size around
			// the new center.
			w = Math.Abs(w);
			h = Math.Abs(h);
			x = value.x - w / 2;
			y = value.y - h / 2;
		}
	}

	/// <summary>세로 길이</summary>
	public int height
	{
		get { return Math.Abs(h); }
		set
		{
			SetLength(value, ref y, ref h);
		}
	}

	/// <summary>우상단 좌표</summary>
	public Coordinate2D max
	{
		get { return new Coordinate2D(GetMax(x, w), GetMax(y, h)); }
		set
		{
			SetMax(value.x, ref x, ref w);
			SetMax(value.y, ref y, ref h);
		}
	}

	/// <summary>좌하단 좌표</summary>
	public Coordinate2D min
	{
		get { return new Coordinate2D(GetMin(x, w), GetMin(y, h)); }
		set
		{
			// The previous length is discarded. The span runs from the new value to the current
			// anchor, inclusive: x = 2, w = 5 with xMin = 0 gives x = 0, w = 3.
			SetMin(value.x, ref x, out w);
			SetMin(value.y, ref y, out h);
		}
	}

	/// <summary>사각 영역 크기</summary>
	public Coordinate2D size
	{
		get { return new Coordinate2D(Math.Abs(w), Math.Abs(h)); }
		set
		{
			SetLength(value.x, ref x, ref w);
			SetLength(value.y, ref y, ref h);
		}
	}

	/// <summary>가로 길이</summary>
	public int width
	{
		get { return Math.Abs(w); }
		set
		{
			SetLength(value, ref x, ref w);
		}
	}

	/// <summary>우측 x좌표</summary>
	public int xMax
	{
		get { return GetMax(x, w); }
		set { SetMax(value, ref x, ref w); }
	}

	/// <summary>좌측 x좌표</summary>
	public int xMin
	{
		get { return GetMin(x, w); }
		set { SetMin(value, ref x, out w); }
	}

	/// <summary>상단 y좌표</summary>
	public int yMax
	{
		get { return GetMax(y, h); }
		set { SetMax(value, ref y, ref h); }
	}

	/// <summary>하단 y좌표</summary>
	public int yMin
	{
		get { return GetMin(y, h); }
		set { SetMin(value, ref y, out h); }
	}

	/// <summary>가장자리 영역</summary>
	/// <param name="regions">경계를 구할 영역들</param>
	/// <returns>가장자리 영역</returns>
	public static FarmRegion Boundary(params FarmRegion[] regions)
	{
		if (regions == null || regions.Length < 1)
		{
			// Null or empty input gives default, an empty region at (0, 0).
			return default(FarmRegion);
		}
		return Boundary((IEnumerable<FarmRegion>)regions);
	}

	/// <summary>가장자리 영역</summary>
	/// <param name="regions">경계를 구할 영역들</param>
	/// <returns>가장자리 영역</returns>
	public static FarmRegion Boundary(IEnumerable<FarmRegion> regions)
	{
		if (regions == null)
		{
			return default(FarmRegion);
		}

		// 결과값 미리 계산
		int retx1 = int.MaxValue;
		int retx2 = int.MinValue;
		int rety1 = int.MaxValue;
		int rety2 = int.MinValue;

		foreach (FarmRegion rect in regions)
		{
			// Zero-length axes are skipped so empty regions do not pull the bounds toward their
			// anchor.
			if (rect.w != 0)
			{
				retx1 = Math.Min(retx1, GetMin(rect.x, rect.w));
				retx2 = Math.Max(retx2, GetMax(rect.x, rect.w));
			}
			if (rect.h != 0)
			{
				rety1 = Math.Min(rety1, GetMin(rect.y, rect.h));
				rety2 = Math.Max(rety2, GetMax(rect.y, rect.h));
			}
		}

		// If no region had a length on this axis, it collapses to 0..-1, which gives length 0.
		if (retx1 > retx2)
		{
			retx1 = 0;
			retx2 = -1;
		}
		if (rety1 > rety2)
		{
			rety1 = 0;
			rety2 = -1;
		}

		// The initializer bypasses Normalize, and the lengths here are already non-negative. (0,
		// 0, 2, 2) and (5, 1, 1, 3) give (0, 0, 6, 4).
		return new FarmRegion
		{
			x = retx1,
			y = rety1,
			w = retx2 - retx1 + 1,
			h = rety2 - rety1 + 1
		};
	}

	/// <summary>겹치는 영역</summary>
	public static FarmRegion Intersect(params FarmRegion[] regions)
	{
		if (regions == null || regions.Length < 1)
		{
			return default(FarmRegion);
		}
		return Intersect((IEnumerable<FarmRegion>)regions);
	}

	/// <summary>겹치는 영역</summary>
	public static FarmRegion Intersect(IEnumerable<FarmRegion> regions)
	{
		if (regions == null)
		{
			return default(FarmRegion);
		}

		// 결과값 미리 계산
		int retx1 = int.MinValue;
		int retx2 = int.MaxValue;
		int rety1 = int.MinValue;
		int rety2 = int.MaxValue;

		// 유효할 수 있는지 여부
		bool enableX = false;
		bool enableY = false;

		// 검사
		foreach (FarmRegion region in regions)
		{
			if (region.w != 0)
			{
				retx1 = Math.Max(retx1, GetMin(region.x, region.w));
				retx2 = Math.Min(retx2, GetMax(region.x, region.w));
				enableX = true;
			}
			if (region.h != 0)
			{
				rety1 = Math.Max(rety1, GetMin(region.y, region.h));
				rety2 = Math.Min(rety2, GetMax(region.y, region.h));
				enableY = true;
			}
		}

		// Disjoint inputs, or no sized region, give an empty axis of length 0.
		if (!enableX || retx1 > retx2)
		{
			retx1 = 0;
			retx2 = -1;
		}
		if (!enableY || rety1 > rety2)
		{
			rety1 = 0;
			rety2 = -1;
		}

		return new FarmRegion
		{
			x = retx1,
			y = rety1,
			w = retx2 - retx1 + 1,
			h = rety2 - rety1 + 1
		};
	}

	/// <summary>좌표 포함 여부</summary>
	public bool Contains(Coordinate2D coord)
	{
		// A region with a zero length contains nothing. The bounds are inclusive.
		return w != 0 && h != 0 && GetMin(x, w) <= coord.x && GetMax(x, w) >= coord.x && GetMin(y, h) <= coord.y && GetMax(y, h) >= coord.y;
	}

	/// <inheritdoc cref="Contains(Coordinate2D)" />
	public bool Contains(int x, int y)
	{
		return Contains(new Coordinate2D(x, y));
	}

	/// <summary>다른 영역 포함 여부</summary>
	public bool Contains(FarmRegion other)
	{
		// An empty other region is never reported as contained.
		return w != 0 && h != 0 && other.w != 0 && other.h != 0
			&&
			GetMin(x, w) <= GetMin(other.x, other.w)
			&& GetMin(y, h) <= GetMin(other.y, other.h)
			&& GetMax(x, w) >= GetMax(other.x, other.w)
			&& GetMax(y, h) >= GetMax(other.y, other.h);
	}

	///<summary>두 영역이 같은지 여부</summary>
	public bool Equals(FarmRegion other)
	{
		// Resolved corners are compared, not raw fields, so (5, 0, -3, 1) equals (3, 0, 3, 1).
		return
			GetMin(x, w) == GetMin(other.x, other.w)
			&&
			GetMin(y, h) == GetMin(other.y, other.h)
			&&
			GetMax(x, w) == GetMax(other.x, other.w)
			&&
			GetMax(y, h) == GetMax(other.y, other.h);
	}

	/// <summary>두 영역이 같은지 여부</summary>
	public override bool Equals(object obj)
	{
		return obj is FarmRegion ? Equals((FarmRegion)obj) : false;
	}

	/// <summary>확장</summary>
	public FarmRegion Expand(int size)
	{
		// Each side moves outward by size, and a negative size shrinks it. (0, 0, 2, 2).Expand(1)
		// is (-1, -1, 4, 4).
		return new FarmRegion(this.min - size, this.max + size);
	}

	/// <summary>확장</summary>
	public FarmRegion Expand(int sizeX, int sizeY)
	{
		return Expand(new Coordinate2D(sizeX, sizeY));
	}

	/// <summary>확장</summary>
	public FarmRegion Expand(Coordinate2D size)
	{
		return new FarmRegion(min - size, this.max + size);
	}
	
	/// <summary>다른 영역과의 차이로 만들어진 사각형 영역</summary>
	/// <param name="other">다른 영역</param>
	/// <returns>다른 영역과의 차이로 만들어진 사각형 영역</returns>
	public FarmRegion[] GetDifference(FarmRegion other)
	{
		// An empty region on either side yields no pieces.
		if (w == 0 || h == 0 || other.w == 0 || other.h == 0)
		{
			return new FarmRegion[0];
		}

		int x1 = GetMin(x, w);
		int ox1 = GetMin(other.x, other.w);
		int x2 = GetMax(x, w);
		int ox2 = GetMax(other.x, other.w);
		int y1 = GetMin(y, h);
		int oy1 = GetMin(other.y, other.h);
		int y2 = GetMax(y, h);
		int oy2 = GetMax(other.y, other.h);

		// 안겹쳐짐
		if (x1 > ox2 || x2 < ox1 || y1 > oy2 || y2 < oy1)
		{
			return new FarmRegion[0];
		}
		if (ox1 <= x1 && oy1 <= y1 && ox2 >= x2 && oy2 >= y2)
		{
			return new FarmRegion[0];
		}

		// 전체 크기와, 겹치고 있는 부분의 Y좌표를 미리 계산하자
		int resultW = x2 - x1 + 1;
		int cy1 = Math.Max(y1, oy1);
		int cy2 = Math.Min(y2, oy2);
		int cyl = cy2 - cy1 + 1;

		int v;
		List<FarmRegion> collection = new List<FarmRegion>(4);

		// 하 직사각형
		if ((v = oy1 - y1) > 0)
		{
			collection.Add(new FarmRegion
			{
				x = x1,
				y = y1,
				w = resultW,
				h = v
			});
		}
		// 상 직사각형
		if ((v = y2 - oy2) > 0)
		{
			collection.Add(new FarmRegion
			{
				x = x1,
				y = oy2 + 1,
				w = resultW,
				h = v
			});
		}
		// 좌 직사각형
		if ((v = ox1 - x1) > 0)
		{
			collection.Add(new FarmRegion
			{
				x = x1,
				y = cy1,
				w = v,
				h = cyl
			});
		}
		// 우 직사각형
		if ((v = x2 - ox2) > 0)
		{
			collection.Add(new FarmRegion
			{
				x = ox2 + 1,
				y = cy1,
				w = v,
				h = cyl
			});
		}

		// 배열로 변환해서 출력
		return collection.ToArray();
	}

	/// <summary>해시코드</summary>
	public override int GetHashCode()
	{
		int hash = 17;
		// This hashes the same corners Equals compares, so equal regions hash equal whatever the
		// sign of w or h.
		hash = hash * 23 ^ xMin.GetHashCode();
		hash = hash * 23 ^ yMin.GetHashCode();
		hash = hash * 23 ^ xMax.GetHashCode();
		hash = hash * 23 ^ yMax.GetHashCode();
		return hash;
	}

	/// <summary>회전한 영역 가져오기</summary>
	/// <param name="quadrant">돌릴 수</param>
	/// <returns>회전한 영역</returns>
	public FarmRegion GetRotated(int quadrant)
	{
		return GetRotated(quadrant, center);
	}

	/// <summary>기준 좌표를 기준으로 회전한 영역 가져오기</summary>
	/// <param name="quadrant">돌릴 수</param>
	/// <param name="origin">기준 좌표</param>
	/// <returns>기준 좌표를 기준으로 회전한 영역</returns>
	public FarmRegion GetRotated(int quadrant, Coordinate2D origin)
	{
		return new FarmRegion(min.GetRotated(quadrant, origin), max.GetRotated(quadrant, origin));
	}

	///<summary>정규화</summary>
	public void Normalize()
	{
		Normalize(ref x, ref w);
		Normalize(ref y, ref h);
	}

	///<summary>다른 영역과 겹치는지 여부</summary>
	public bool Overlaps(FarmRegion other)
	{
		// The check is inclusive. Regions that share one cell overlap, while merely adjacent ones
		// (0..1 and 2..3) do not. Empty regions overlap nothing.
		return w != 0 && h != 0 && other.w != 0 && other.h != 0
			&&
			GetMin(x, w) <= GetMax(other.x, other.w)
			&& GetMax(x, w) >= GetMin(other.x, other.w)
			&& GetMin(y, h) <= GetMax(other.y, other.h)
			&& GetMax(y, h) >= GetMin(other.y, other.h);
	}

	///<inheritdoc cref="Overlaps(FarmRegion)" />
	public bool Overlaps(int x, int y, int w, int h)
	{
		return Overlaps(new FarmRegion(x, y, w, h));
	}

	/// <summary>문자열</summary>
	public override string ToString()
	{
		return string.Format("(({0}, {1}), ({2}, {3}))", GetMin(this.x, w), GetMin(this.y, h), GetMax(this.x, w), GetMax(this.y, h));
	}

	/// <summary>문자열(포맷 설정 가능)</summary>
	public string ToString(string format, IFormatProvider formatProvider)
	{
		// Doubled braces are literal, so this form is wrapped in { } while ToString() uses
		// parentheses.
		return string.Format(formatProvider, "{{({0}, {1}), ({2}, {3})}}", GetMin(this.x, w).ToString(format, formatProvider), GetMin(this.y, h).ToString(format, formatProvider), GetMax(this.x, w).ToString(format, formatProvider), GetMax(this.y, h).ToString(format, formatProvider));
	}

	/// <summary>w, h 값을 정규화</summary>
	/// <param name="value">x 또는 y값</param>
	/// <param name="length">영역 크기</param>
	private static void Normalize(ref int value, ref int length)
	{
		// x = 5, w = -3 becomes x = 3, w = 3. Zero lengths are left as they are.
		if (length < 0)
		{
			value += length + 1;
			length = -length;
		}
	}

	/// <summary>크기 설정</summary>
	/// <param name="newLength">설정할 길이</param>
	/// <param name="value">x 또는 y좌표</param>
	/// <param name="length">영역 크기</param>
	private static void SetLength(int newLength, ref int value, ref int length)
	{
		Normalize(ref value, ref length);
		if (newLength < 0)
		{
			// A negative length keeps the far edge and grows back from it: x = 2, w = 5 (2..6)
			// with width -3 gives x = 4, w = 3 (4..6).
			value += length + newLength;
			length = -newLength;
		}
		else
		{
			length = newLength;
		}
	}

	/// <summary>좌표 기준 최대점 그룹 수정</summary>
	/// <param name="newValue">최대 좌표</param>
	/// <param name="value">x 또는 y좌표</param>
	/// <param name="length">영역 크기</param>
	private static void SetMax(int newValue, ref int value, ref int length)
	{
		if (newValue < value)
		{
			length = value - newValue + 1;
			value = newValue;
		}
		else
		{
			length = newValue - value + 1;
		}
	}

	/// <summary>좌표 기준 최소점 그룹 수정</summary>
	/// <param name="newValue">최소 좌표</param>
	/// <param name="value">x 또는 y좌표</param>
	/// <param name="length">영역 크기</param>
	private static void SetMin(int newValue, ref int value, out int length)
	{
		if (newValue < value)
		{
			length = value - newValue + 1;
			value = newValue;
		}
		else
		{
			length = newValue - value + 1;
		}
	}

	/// <summary>좌표 기준 최대점 그룹 구하기</summary>
	/// <param name="value">x 또는 y좌표</param>
	/// <param name="length">영역 크기</param>
	/// <returns>좌표 기준 최대점 그룹</returns>
	private static int GetMax(int value, int length)
	{
		// A zero length resolves both ends to the anchor, the same as GetMin.
		return length > 0 ? value + length - 1 : value;
	}

	/// <summary>좌표 기준 최소점 그룹 구하기</summary>
	/// <param name="value">x 또는 y좌표</param>
	/// <param name="length">영역 크기</param>
	/// <returns>좌표 기준 최소점 그룹</returns>
	private static int GetMin(int value, int length)
	{
		return length < 0 ? value + length + 1 : value;
	}

	/// <summary>두 좌표를 모두 포함하는 부호 있는 길이</summary>
	private static int InclusiveLength(int from, int to)
	{
		return to >= from ? to - from + 1 : to - from - 1;
	}
}
