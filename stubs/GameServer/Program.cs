// Stand-in for Hammer Quest's web back end, command line: GameServer --port N --key KEY [--motd TEXT]; runs until killed (Ctrl+C / SIGTERM).
using System;
using System.Threading;

public static class GameServerProgram {
	public static int Main(string[] args) {
		int port = -1;
		string key = null, motd = null;
		for (int i = 0; i + 1 < args.Length; i += 2) {
			switch (args[i]) {
				case "--port": int.TryParse(args[i + 1], out port); break;
				case "--key": key = args[i + 1]; break;
				case "--motd": motd = args[i + 1]; break;
				default: port = -1; i = args.Length; break;
			}
		}
		if (port < 0 || port > 65535 || key == null || args.Length % 2 != 0) {
			Console.Error.WriteLine("usage: GameServer --port N --key KEY [--motd TEXT]   (port 0 picks a free one)");
			return 2;
		}
		var stop = new ManualResetEventSlim();
		Console.CancelKeyPress += (s, e) => { e.Cancel = true; stop.Set(); };
		AppDomain.CurrentDomain.ProcessExit += (s, e) => stop.Set();
		using (var server = GameServer.Start(port, key, motd)) {
			Console.WriteLine("GameServer listening on " + server.Url);
			stop.Wait();
		}
		return 0;
	}
}
