/// <summary>
/// Easing from start to end over value 0..1 (Penner's curves).
/// </summary>
public static class EaseCurves
{
	public static float EaseOutQuad(float start, float end, float value)
	{
		// end becomes the span end - start; each curve scales a 0..1 shape by it and adds start.
		end -= start;
		return -end * value * (value - 2f) + start;
	}

	public static float EaseOutExpo(float start, float end, float value)
	{
		end -= start;
		// At value 1 this stops short of end by 2^-10 of the span (about 0.1%), so end is never
		// reached exactly.
		return end * (-(float)System.Math.Pow(2.0, -10.0 * value) + 1f) + start;
	}

	public static float EaseOutBounce(float start, float end, float value)
	{
		end -= start;
		if (value < (1f / 2.75f))
		{
			return end * (7.5625f * value * value) + start;
		}
		else if (value < (2f / 2.75f))
		{
			value -= (1.5f / 2.75f);
			return end * (7.5625f * value * value + 0.75f) + start;
		}
		else if (value < (2.5f / 2.75f))
		{
			value -= (2.25f / 2.75f);
			return end * (7.5625f * value * value + 0.9375f) + start;
		}
		value -= (2.625f / 2.75f);
		// Last arc: value 1 shifts to 0.125/2.75, giving 0.015625 + 0.984375 = 1, so the bounce
		// lands exactly on end.
		return end * (7.5625f * value * value + 0.984375f) + start;
	}
}
