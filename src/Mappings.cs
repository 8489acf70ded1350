using UnityEngine;

[System.Serializable]
public class MapFloat : Mapping<float, float>
{
	public MapFloat()
		: base()
	{
		// Defaults to an identity mapping of 0..1 onto 0..1.
		from[0] = 0f;
		from[1] = 1f;
		to[0] = 0f;
		to[1] = 1f;
	}
	public MapFloat(float fromMin, float fromMax, float toMin, float toMax)
		: base()
	{
		from[0] = fromMin;
		from[1] = fromMax;
		to[0] = toMin;
		to[1] = toMax;
	}

	public MapFloat(Vector2 from, Vector2 to)
		: base()
	{

		this.from[0] = from[0];
		this.from[1] = from[1];
		this.to[0] = to[0];
		this.to[1] = to[1];
	}

	public override float Normalize(float value, bool clamp = true)
	{
		return Mapping.Normalize(value, from[0], from[1], clamp);
	}

	public override float Lerp(float t)
	{
		return Mapping.Lerp(to[0], to[1], t);
	}

	/** Returns a value mapped to a new range. Will be clamped to the new range. */
	public static float Map(float value, float fromMin, float fromMax, float toMin, float toMax, bool clamp = true)
	{
		// Normalizes into 0..1 on the source range, then lerps into the target. With clamp on, the
		// result stays between toMin and toMax.
		return Mapping.Lerp(toMin, toMax, Mapping.Normalize(value, fromMin, fromMax, clamp));
	}

	/** Returns a value mapped to a new range. Will be clamped to the new range. */
	public static float Map(float value, Vector2 fromRange, Vector2 toRange, bool clamp = true)
	{
		return Mapping.Lerp(toRange, Mapping.Normalize(value, fromRange, clamp));
	}
}

[System.Serializable]
public class MapInt : Mapping<int, int>
{
	public MapInt()
		: base()
	{
		from[0] = 0;
		from[1] = 1;
		to[0] = 0;
		to[1] = 1;
	}
	public MapInt(int fromMin, int fromMax, int toMin, int toMax)
		: base()
	{
		from[0] = fromMin;
		from[1] = fromMax;
		to[0] = toMin;
		to[1] = toMax;
	}

	public override float Normalize(int value, bool clamp = true)
	{
		return Mapping.Normalize(value, from[0], from[1], clamp);
	}

	public override int Lerp(float t)
	{
		return Mapping.Lerp(to[0], to[1], t);
	}

}


public static class Mapping
{

	/** Returns a normalized value between min and max. Is clamped between 0 and 1 */
	public static float Normalize(this float value, float min, float max, bool clamp = true)
	{
		float range = max - min;
		// A zero-width range would divide by zero, so 0 is returned instead.
		if (range == 0)
			return 0;

		// For example, 15 in 10..20 gives 0.5. 25 gives 1.5, which is clamped to 1.
		float result = (value - min) / range;
		return clamp ? Mathf.Clamp01(result) : result;
	}

	/** Returns a normalized value between range[0] and range[1]. Is clamped between 0 and 1 */
	public static float Normalize(this float value, Vector2 range, bool clamp = true)
	{
		float result = (value - range[0]) / (range[1] - range[0]);
		return clamp ? Mathf.Clamp01(result) : result;
	}

	/** Returns a normalized value between min and max. Is clamped between 0 and 1 */
	public static float Normalize(this int value, int min, int max, bool clamp = true)
	{
		// Casting before dividing keeps the fraction from being truncated by integer division.
		float result = (float)(value - min) / (float)(max - min);
		return clamp ? Mathf.Clamp01(result) : result;
	}

	public static float Lerp(float from, float to, float t)
	{
		// t is not clamped here, so values outside 0..1 extrapolate past the ends.
		return from + (to - from) * t;
	}

	public static float Lerp(this Vector2 range, float t)
	{
		return range[0] + (range[1] - range[0]) * t;
	}

	//Clamps T if true
	public static float Lerp(this Vector2 range, float t, bool clamp)
	{
		return range[0] + (range[1] - range[0]) * (clamp ? Mathf.Clamp01(t) : t);
	}

	public static int Lerp(int from, int to, float t)
	{
		// The width is widened by one so each integer from..to gets an equal share of t. For
		// example, 0..3 at t 0.5 gives 2. A t of exactly 1 would give to+1, so it returns to.
		return (t == 1 ? to : (int)(from + (to - from + 1) * t));
	}

	public static float Clamped(this float value, float min, float max)
	{
		return Mathf.Clamp(value, min, max);
	}

	public static float Clamped(this float value, Vector2 range)
	{
		return Mathf.Clamp(value, range[0], range[1]);
	}
}
