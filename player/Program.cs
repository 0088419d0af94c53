// The start: the host's part of running the game (see README). Filled in by the engine stand-in work.
public static class Program
{
	public static int Main(string[] args)
	{
		return 0;
	}
}
