// Stand-in of the game's server (see README). Filled in by the network work.
public static class Program
{
	public static int Main(string[] args)
	{
		return 0;
	}
}
