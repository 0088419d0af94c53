//!< 2の累乗数取得用関数
public static class PowerOfTwo
{
	/// <summary>
	/// Smallest power of two at least size, floor 2: 5→8, 8→8, 0→2.
	/// </summary>
	public static int Upper(int size)
	{
		int res = 2;
		while( res < size )
			res *= 2;
		return res;
	}
	/// <summary>
	/// One step down unless size is one: 5→4, 8→8.
	/// </summary>
	public static int Lower(int size)
	{
		int res = PowerOfTwo.Upper(size);
		if( res > 2 && res != size)
			return res / 2;
		return res;
	}
	/// <summary>
	/// Closer of the two; ties go down (6→4), 1→1.
	/// </summary>
	public static int Near(int size)
	{
		int upp = PowerOfTwo.Upper(size);
		int low = PowerOfTwo.Lower(size);
		if( upp != low )
		{
			int diffStart = upp - size;
			int diffEnd = size - low;
			
			return ( diffStart < diffEnd )? upp : low;
		}
		return size;
	}
}
