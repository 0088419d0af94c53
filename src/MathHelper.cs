/*
 * Stateless float and int helpers for division with a fallback, rounding, linear interpolation and
 * its inverse, clamping, wrapping, stepping toward a target and normalizing degree angles. The
 * methods share no state, so they can be called in any order. Amount01, Saturation and Clamp01 all
 * end in Clamp, and the degree methods chain DegreeRound into DegreeRound180. The int Amount01 is
 * an extension method on int.
 */
using System;

public static class MathHelper {

	/// <returns>割った結果。ただし割る数が0だった場合はå…ƒã®æ•°å€¤</returns>
	public static float Divide(float value, float divide, float zerodivided) {
		// Only an exact zero divisor is caught, so Divide(5, 0, 1) returns 1, while a divisor such
		// as 1e-30 still divides normally.
		if (divide == 0)
			return zerodivided;
		return value / divide;
	}

	/// <summary>切り上げ</summary>
	public static float Ceil(float value) {
		return (float) Math.Ceiling(value);
	}

	/// <summary>切り上げ</summary>
	public static int CeilInt(float value) {
		return (int) Math.Ceiling(value);
	}

	/// <summary>切り捨て</summary>
	public static float Floor(float value) {
		return (float) Math.Floor(value);
	}

	/// <summary>切り捨て</summary>
	public static int FloorInt(float value) {
		return (int) Math.Floor(value);
	}

	/// <summary>四捨五入</summary>
	public static float Round(float value) {
		return (float) Math.Round(value);
	}

	/// <summary>四捨五入</summary>
	public static int RoundInt(float value) {
		return (int) Math.Round(value);
	}

	/// <summary>
	/// amountが0～1の間ならlerpはstart～endの間の数値を返す。
	/// </summary>
	public static int Lerp(float amount, int start, int end) {
		int sub = end - start;
		// The cast truncates toward zero, so Lerp(0.5f, 0, 3) gives 1 and Lerp(0.5f, 0, -3) gives
		// -1. The amount is not clamped, so values outside 0 to 1 extrapolate past start or end.
		return start + (int) (sub * amount);
	}
	/// <summary>
	/// amountが0～1の間ならlerpはstart～endの間の数値を返す。
	/// </summary>
	public static float Lerp(float amount, float start, float end) {
		float sub = end - start;
		return start + sub * amount;
	}

	/// <summary>
	/// 指定値がstartからendの間にあるときの割合を返す。
	/// lerpが結果として0～1の間で、range外の数値をときは不定。
	/// </summary>
	public static float Amount(int lerp, int start, int end) {
		int sub1 = lerp - start;
		int sub2 = end - start;
		// An empty range returns 0 instead of dividing by zero. Amount(15, 10, 20) gives 0.5 and
		// Amount(25, 10, 20) gives 1.5.
		return (sub2 == 0) ? 0 : (float) sub1 / sub2;
	}
	/// <summary>
	/// 指定値がstartからendの間にあるときの割合を返す。startからendの外だった場合はstart又はendに補正され、
	/// 結果的に常に0～1の値になる。
	/// </summary>
	public static float Amount01(this int lerp, int start, int end) {
		int sub1 = lerp - start;
		int sub2 = end - start;
		// This is the same ratio as Amount, but clamped, so Amount01(25, 10, 20) gives 1.
		return (sub2 == 0) ? 0 : Clamp01((float) sub1 / sub2);
	}
	/// <summary>
	/// 指定値がstartからendの間にあるときの割合を返す。
	/// lerpが結果として0～1の間で、range外の数値をときは不定。
	/// </summary>
	public static float Amount(float lerp, float start, float end) {
		float sub1 = lerp - start;
		float sub2 = end - start;
		return (sub2 == 0) ? 0 : sub1 / sub2;
	}
	/// <summary>
	/// 指定値がstartからendの間にあるときの割合を返す。startからendの外だった場合はstart又はendに補正され、
	/// 結果的に常に0～1の値になる。
	/// </summary>
	public static float Amount01(float lerp, float start, float end) {
		float sub1 = lerp - start;
		float sub2 = end - start;
		return (sub2 == 0) ? 0 : Clamp01(sub1 / sub2);
	}

	/// <summary>値を加算して、min未満だった場合はmin、max超過はmaxの値を返す。</summary>
	public static int Saturation(int current, int add, int min, int max) {
		return Clamp(current + add, min, max);
	}

	/// <summary>値を加算して、min未満だった場合はmin、max超過はmaxの値を返す。</summary>
	public static float Saturation(float current, float add, float min, float max) {
		return Clamp(current + add, min, max);
	}

	/// <summary>n=max以下でn以上ならn、それ以外ならmaxかminを返す。</summary>
	public static int Clamp(int n, int min, int max) {
		// Min is tested first, so when min exceeds max, Clamp(5, 10, 0) returns 10.
		if (n <= min) return min;
		if (n >= max) return max;
		return n;
	}

	/// <summary>n=max以下でn以上ならn、それ以外ならmaxかminを返す。</summary>
	public static float Clamp(float n, float min, float max) {
		if (n <= min) return min;
		if (n >= max) return max;
		return n;
	}

	/// <summary>常に0以上1以下の値に制限する。</summary>
	public static float Clamp01(float n) { return Clamp(n, 0, 1); }

	/// <summary>指定した数値をrangeの中に制限させる</summary>
	public static float Inside(float n, float range1, float range2) {
		// The bounds are ordered first, so the range may be given in either order.
		float min = range1 < range2 ? range1 : range2;
		float max = range1 < range2 ? range2 : range1;
		if (n <= min) return min;
		if (n >= max) return max;
		return n;
	}

	/// <summary>指定した数値がrange1～range2の外になるように制限する。</summary>
	public static float Outside(float n, float range1, float range2) {
		float min = range1 < range2 ? range1 : range2;
		float max = range1 < range2 ? range2 : range1;
		if (min < n && n < max) {
			// A value strictly inside the range snaps to the nearer bound. A tie goes to max, so
			// Outside(5, 0, 10) gives 10. Values on a bound are kept.
			return (n - min) < (max - n) ? min : max;
		}
		return n;
	}

	/// <summary>サイクリックな値に制限する</summary>
	public static int Repeat(int n, int min, int max) {
		int sub = max - min;
		int mod = (sub == 0) ? 0 : (n - min) % sub;
		// The C# remainder keeps the dividend's sign, so a negative result is shifted up by sub.
		// Repeat(-1, 0, 360) gives -1 + 360 = 359. Results lie in [min, max), and an empty range
		// returns min.
		return min + ((mod >= 0) ? mod : (mod + sub));
	}

	/// <summary>サイクリックな値に制限する</summary>
	public static float Repeat(float n, float min, float max) {
		float sub = max - min;
		float mod = (sub == 0) ? 0 : (n - min) % sub;
		return min + ((mod >= 0) ? mod : (mod + sub));
	}

	/// <summary>値を徐々に変化させる</summary>
	public static int Dumping(int start, int stop, int dumping) {
		// Start moves toward stop by dumping without overshooting it. Dumping(10, 3, 4) gives 6,
		// and a second call gives 3. When start equals stop, the else branch clamps the result
		// back to stop.
		if (start > stop) {
			start -= dumping;
			if (start < stop) start = stop;
		} else {
			start += dumping;
			if (start > stop) start = stop;
		}
		return start;
	}

	/// <summary>値を徐々に変化させる</summary>
	public static float Dumping(float start, float stop, float dumping) {
		if (start > stop) {
			start -= dumping;
			if (start < stop) start = stop;
		} else {
			start += dumping;
			if (start > stop) start = stop;
		}
		return start;
	}

	/// <summary>0～ã®回転数に変換する</summary>
	/// <param name="source">正負どの角度でも結果は0～</param>
	public static float DegreeRound(float source) {
		source %= 360;
		// The float remainder keeps the sign, so -90 becomes 270.
		if (source < 0) source = 360 + source;
		return source;
	}

	/// <summary>-pi～pi内の回転数に変換する</summary>
	/// <param name="source">正負どの角度でも結果は-180～180</param>
	public static float DegreeRound180(float source) {
		source = DegreeRound(source);
		// The result lies in (-180, 180], and 180 itself is kept.
		if (source > 180) source -= 360;
		return source;
	}

	/// <summary>回転数同士を比較して、近回りの引き算を返す</summary>
	public static float DegreeSubtract(float a, float b) {
		a = DegreeRound(a);
		b = DegreeRound(b);
		// This is the signed shortest turn from a to b. For a = 350 and b = 10, b - a is -340,
		// which wraps to 20.
		return DegreeRound180(b - a);
	}

}
