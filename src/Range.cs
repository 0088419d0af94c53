/// <summary>
/// A span from min to max. Range.empty (0, 0) is the unset span.
/// </summary>
[System.Serializable]
public struct Range
{
	public float min;
	public float max;

	public static Range empty
	{
		get { return new Range(0f, 0f); }
	}

	public Range(float min, float max)
	{
		this.min = min;
		this.max = max;
	}

	public float length
	{
		get { return max - min; }
	}

	// Orders the ends so that min <= max.
	public void Normalize()
	{
		if (min > max)
		{
			float __swap = min;
			min = max;
			max = __swap;
		}
	}

	// Unset: both ends 0, as Range.empty and default(Range).
	public bool IsEmpty()
	{
		return min == 0f && max == 0f;
	}

	// No span between the ends.
	public bool IsZero()
	{
		return length == 0f;
	}
}
