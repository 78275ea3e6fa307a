using UnityEngine;
using System;

/// <summary>
/// 数学系静的ライブラリ.
/// </summary>
public class MathUtil
{
	#region 角度(三角比関係)
	/// <summary>
	/// Gets from to angle.
	/// </summary>
	/// <returns>The from to angle.</returns>
	/// <param name="from">From.</param>
	/// <param name="to">To.</param>
	public static float getFromToAngle(Vector2 from, Vector2 to)
	{
		// The vector runs from to toward from, and the +90 turns the Atan2 result so that 0
		// degrees points along +Y; the result lies in 0..360.
		float vecX = from.x - to.x;
		float vecY = from.y - to.y;

		float angle = Mathf.Atan2(vecY, vecX);
		float deg = (angle * Mathf.Rad2Deg) + 90f;

		if (deg < 0) {
			deg += 360;
		}
		return deg;
	}

	/// <summary>
	/// Gets from to angle180.
	/// </summary>
	/// <returns>The from to angle180.</returns>
	/// <param name="from">From.</param>
	/// <param name="to">To.</param>
	public static float getFromToAngle180(Vector2 from, Vector2 to)
	{
		float vecX = from.x - to.x;
		float vecY = from.y - to.y;

		float angle = Mathf.Atan2(vecY, vecX);
		float deg = (angle * Mathf.Rad2Deg) + 90f;

		// Wraps into 0..360 and then into -180..180; for example, 270 becomes -90.
		deg -= Mathf.FloorToInt(deg / 360f) * 360f; 
		if (deg > 180) {
			deg -= 360;
		}

		return deg;
	}

	/// <summary>
	/// Gets from to rad.
	/// </summary>
	/// <returns>The from to rad.</returns>
	/// <param name="from">From.</param>
	/// <param name="to">To.</param>
	public static float getFromToRad(Vector2 from, Vector2 to)
	{
		float vecX = from.x - to.x;
		float vecY = from.y - to.y;

		float rad = Mathf.Atan2(vecY, vecX);
		float deg = (rad * Mathf.Rad2Deg) + 90f;

		// Same angle as getFromToAngle, but in radians and without wrapping, so the result lies in
		// -PI/2..3PI/2.
		rad = deg * Mathf.PI / 180;
		return rad;
	}

	/// <summary>
	/// Gets the angle180.
	/// </summary>
	/// <returns>The angle180.</returns>
	/// <param name="rotate">Rotate.</param>
	public static float getAngle180(float rotate)
	{
		// Floor rather than truncation keeps negative inputs correct: -190 becomes 170.
		rotate -= Mathf.FloorToInt(rotate / 360f) * 360f; 
		if (rotate > 180) {
			rotate -= 360;
		}
		return rotate;
	}

	#endregion

	#region ベクトル・距離(2D)
	/// <summary>
	/// Gets the distance2-d.
	/// </summary>
	/// <returns>The distance2-d.</returns>
	/// <param name="base_pos">Base position.</param>
	/// <param name="target_pos">Target position.</param>
	public static float getDistance2D(Vector2 base_pos, Vector2 target_pos)
	{
		Vector2 loc = (target_pos - base_pos);
		float dis = (loc.x * loc.x + loc.y * loc.y);
		return Mathf.Sqrt (dis);
	}

	/// <summary>
	/// Gets the distance2-d.
	/// </summary>
	/// <returns>The distance2-d.</returns>
	/// <param name="pos">Position.</param>
	public static float getDistance2D(Vector2 pos)
	{
		float dis = (pos.x * pos.x + pos.y * pos.y);
		return Mathf.Sqrt (dis);
	}

	/// <summary>
	/// 距離内にいるか判定、2Dバージョン.
	/// </summary>
	/// <returns><c>true</c>, if distance within2d was ised, <c>false</c> otherwise.</returns>
	/// <param name="base_pos">Base position.</param>
	/// <param name="target_pos">Target position.</param>
	/// <param name="distance">Distance.</param>
	public static bool isInDistance2D(Vector2 base_pos, Vector2 target_pos, float distance)
	{
		Vector2 loc = (target_pos - base_pos);
		float dis = (loc.x * loc.x + loc.y * loc.y);
		// The comparison is strict, so a point exactly at the given distance counts as outside;
		// squared values avoid a square root.
		return (dis < (distance * distance)) ? true : false;
	}

	/// <summary>
	/// 距離内にいるか判定、2Dバージョン.
	/// </summary>
	/// <returns><c>true</c>, if distance within2d was ised, <c>false</c> otherwise.</returns>
	/// <param name="pos">Position.</param>
	/// <param name="distance">Distance.</param>
	public static bool isInDistance2D(Vector2 pos, float distance)
	{
		float dis = (pos.x * pos.x + pos.y * pos.y);
		return (dis < (distance * distance)) ? true : false;
	}

	/// <summary>
	/// Gets the dir vector2.
	/// </summary>
	/// <returns>The dir vector2.</returns>
	/// <param name="dir">Dir.</param>
	public static Vector2 getDirVector2(float dir)
	{
		// Inverse of the +90 offset used in getFromToAngle: dir 0 gives (0,1), and dir 90 gives
		// (-1,0).
		float rad = (dir + 90f) * Mathf.Deg2Rad;
		// The Vector3 is implicitly converted to Vector2, dropping z.
		Vector2 loc = new Vector3( Mathf.Cos(rad), Mathf.Sin(rad) );
		return loc;
	}

	/// <summary>
	/// Gets the dir vector3.
	/// </summary>
	/// <returns>The dir vector3.</returns>
	/// <param name="dir">Dir.</param>
	public static Vector3 getDirVector3(float dir)
	{
		float rad = (dir + 90f) * Mathf.Deg2Rad;
		return new Vector3( Mathf.Cos(rad), Mathf.Sin(rad), 0 );
	}

	/// <summary>
	/// Checks the range distance2-d.
	/// </summary>
	/// <returns><c>true</c>, if range distance2-d was checked, <c>false</c> otherwise.</returns>
	/// <param name="base_pos">Base position.</param>
	/// <param name="target_pos">Target position.</param>
	/// <param name="dis">Dis.</param>
	public static bool checkRangeDistance2D(Vector2 base_pos, Vector2 target_pos, float dis)
	{
		bool r = false;
		if ((target_pos - base_pos).sqrMagnitude < (dis * dis)) {
			r = true;
		}
		return r;
	}

	/// <summary>
	/// Checks the arc point.
	/// </summary>
	/// <returns><c>true</c>, if arc point was checked, <c>false</c> otherwise.</returns>
	/// <param name="base_pos">Base position.</param>
	/// <param name="target_pos">Target position.</param>
	/// <param name="dir">Dir.</param>
	/// <param name="deg">Deg.</param>
	/// <param name="range">Range.</param>
	public static bool checkArcPoint(Vector2 base_pos, Vector2 target_pos, float dir, float deg, float range)
	{
		bool r = false;
		if (checkRangeDistance2D (base_pos, target_pos, range)) {
			// Both the facing and the relative angle are wrapped into -180..180 so that the
			// difference near the ±180 seam stays small.
			dir -= Mathf.FloorToInt(dir / 360f) * 360f; 
			if (dir > 180) {
				dir -= 360;
			}
			float rot = getFromToAngle180 (base_pos, target_pos);
			rot = dir - rot;
			rot -= Mathf.FloorToInt (rot / 360f) * 360f;
			if (rot > 180) {
				rot -= 360;
			}
			// deg is the full width of the arc, so each side of dir gets half of it; the boundary
			// is inclusive.
			if (deg * 0.5f >= Mathf.Abs (rot)) {
				r = true;
			}
		}
		return r;
	}

	/// <summary>
	/// 線分と点の最短地点を求める.
	/// </summary>
	/// <returns>The on line.</returns>
	/// <param name="p1">P1.</param>
	/// <param name="p2">P2.</param>
	/// <param name="p">P.</param>
	/// <param name="isSegment">線分の内側に制限する.</param>
	public static Vector2 nearestPointOnLine(Vector2 p1, Vector2 p2, Vector2 p, bool isSegment = true)
	{
		// 線分の長さの二乗
		Vector2 vec = p2 - p1;
		// A zero-length segment would divide by zero, so p1 is returned as the only candidate
		// point.
		if (vec.sqrMagnitude == 0f) {
			return p1;
		}

		// u is the projection parameter along p1→p2: 0 is at p1 and 1 is at p2; for example, the
		// midpoint gives 0.5.
		float u = (vec.x * (p - p1).x + vec.y * (p - p1).y) / vec.sqrMagnitude;

		// 線分の内側に制限する
		if (isSegment) {
			if (u < 0f) {
				return p1;
			}
			if (u > 1) {
				return p2;
			}
		}

		return new Vector2 ((1 - u) * p1.x + u * p2.x, (1 - u) * p1.y + u * p2.y);
	}

	/// <summary>
	/// 線分と点の最短地点を求めて、そこまでの長さを返す.
	/// </summary>
	/// <returns>The to point distance.</returns>
	/// <param name="p1">P1.</param>
	/// <param name="p2">P2.</param>
	/// <param name="p">P.</param>
	/// <param name="isSegment">線分の内側に制限する.</param>
	public static float lineToPointDistance(Vector2 p1, Vector2 p2, Vector2 p, bool isSegment = true)
	{
		return (p - nearestPointOnLine(p1, p2, p, isSegment)).magnitude;
	}

	/// <summary>
	/// クロス判定.
	/// </summary>
	/// <returns><c>true</c>, if check was crossed, <c>false</c> otherwise.</returns>
	/// <param name="p1">P1.</param>
	/// <param name="p2">P2.</param>
	/// <param name="p3">P3.</param>
	/// <param name="p4">P4.</param>
	public static bool crossCheck(Vector2 p1, Vector2 p2, Vector2 p3, Vector2 p4)
	{
		// True only for a proper crossing; touching ends or collinear overlap give a product of 0
		// and return false.
		if (((p1.x - p2.x) * (p3.y - p1.y) + (p1.y - p2.y) * (p1.x - p3.x)) * ((p1.x - p2.x) * (p4.y - p1.y) + (p1.y - p2.y) * (p1.x - p4.x)) < 0 &&
			((p3.x - p4.x) * (p1.y - p3.y) + (p3.y - p4.y) * (p3.x - p1.x)) * ((p3.x - p4.x) * (p2.y - p3.y) + (p3.y - p4.y) * (p3.x - p2.x)) < 0)
		{
			return true;
		}
		else
		{
			return false;
		}
	}

	/// <summary>
	/// 線分の交差点を求める.
	/// </summary>
	/// <returns>The lines.</returns>
	/// <param name="p1">P1.</param>
	/// <param name="p2">P2.</param>
	/// <param name="p3">P3.</param>
	/// <param name="p4">P4.</param>
	public static Vector2 intersectLines(Vector2 p1, Vector2 p2, Vector2 p3, Vector2 p4)
	{
		// Ratio of triangle areas; the /2 cancels out in a1/(a1+a2). Parallel lines make a1+a2
		// zero and give NaN or infinity.
		float a1 = ( (p4.x - p2.x) * (p1.y - p2.y) - (p4.y - p2.y) * (p1.x - p2.x) ) / 2f;
		float a2 = ( (p4.x - p2.x) * (p2.y - p3.y) - (p4.y - p2.y) * (p2.x - p3.x) ) / 2f;

		Vector2 r = Vector2.zero;
		r.x = p1.x + (p3.x - p1.x) * a1 / (a1 + a2);
		r.y = p1.y + (p3.y - p1.y) * a1 / (a1 + a2);

		return r;
	}
	#endregion

	#region 日時操作

	/// <summary>
	/// Conversions the unixtime to date.
	/// </summary>
	/// <returns>The unixtime to date.</returns>
	/// <param name="unixTime">Unix time.</param>
	public static DateTime conversionUnixTimeToDateTime(long unixTime) {
		DateTime dt = new DateTime (1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
		dt = dt.AddSeconds ((double)unixTime);
		return dt;
	}

	/// <summary>
	/// Gets the unixtime of dt.
	/// </summary>
	/// <returns>The unixtime of dt.</returns>
	/// <param name="dt">Dt.</param>
	public static long getUnixTime(DateTime dt){
		DateTime epoch = new DateTime(1970,1,1,0,0,0,DateTimeKind.Utc);
		// Local DateTime values are converted to UTC first; a DateTimeKind.Unspecified value is
		// treated as local time.
		dt = dt.ToUniversalTime();
		return (long)dt.Subtract(epoch).TotalSeconds;
	}

	#endregion
}
