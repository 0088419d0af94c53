// Stand-in of the game's server (see GameServer.cs): a console program on 127.0.0.1.
// Usage: dotnet run --project stubs/Server -- [--port N] [--day SECONDS] [--event KIND SECONDS]
//                                            [--update-app SECONDS] [--update-asset SECONDS]
//   --port: default 8790, the player's default --server URL; --day: the length of a day (default 86400), after
//   which the next roulette answers that the date changed and the next login is the day's first; --event: an event
//   (maidred, maidblue, maidgreen, maidyellow, trial or witch) runs from the start for that many seconds; --update-app,
//   --update-asset: an app update, an asset update (a new contents version) is published that many seconds after
//   the start.
using System;
using System.Threading;

public static class Program
{
	public static int Main(string[] args)
	{
		int port = 8790, day = 86400, eventmode = 0;
		long eventend = 0, app = -1, asset = -1;
		for (int i = 0; i < args.Length; ++i)
		{
			if (args[i] == "--port" && i + 1 < args.Length && int.TryParse(args[i + 1], out port)) ++i;
			else if (args[i] == "--day" && i + 1 < args.Length && int.TryParse(args[i + 1], out day) && day > 0) ++i;
			else if (args[i] == "--event" && i + 2 < args.Length && (eventmode = Array.IndexOf(GameServer.Events, args[i + 1])) > 0 && long.TryParse(args[i + 2], out eventend)) i += 2;
			else if (args[i] == "--update-app" && i + 1 < args.Length && long.TryParse(args[i + 1], out app)) ++i;
			else if (args[i] == "--update-asset" && i + 1 < args.Length && long.TryParse(args[i + 1], out asset)) ++i;
			else { Console.Error.WriteLine("usage: Server [--port N] [--day SECONDS] [--event KIND SECONDS] [--update-app SECONDS] [--update-asset SECONDS]"); return 2; }
		}
		GameServer server = GameServer.Start(port);
		server.day = day; server.eventmode = eventmode; server.eventend = eventend; server.updateappli = app; server.updateasset = asset;
		Console.WriteLine("server stand-in listening on " + server.url + " (Ctrl+C stops it)");
		ManualResetEvent stop = new ManualResetEvent(false);
		Console.CancelKeyPress += (sender, e) => { e.Cancel = true; stop.Set(); };
		stop.WaitOne();
		server.Stop();
		return 0;
	}
}
