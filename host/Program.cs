// Host: stands in for starting the Unity player. Usage:
//   dotnet run --project host -- --server http://127.0.0.1:PORT --key KEY [--prefs FILE] [--seed N] [--motd-url URL]
// Builds the scene, prints the screen, then runs the commands read from standard input, one a line, until quit or end of input.
using System;
using System.Globalization;

namespace HammerQuest.Host {
	public static class Program {
		public static int Main(string[] args) {
			var s = new HostSettings();
			for (int i = 0; i < args.Length; i++) {
				string value = i + 1 < args.Length ? args[i + 1] : null;
				switch (args[i]) {
					case "--server": s.ServerUrl = value?.TrimEnd('/'); i++; break;
					case "--key": s.Key = value; i++; break;
					case "--prefs": s.PrefsFile = value; i++; break;
					case "--motd-url": s.MotdUrl = value; i++; break;
					case "--seed":
						if (!int.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out s.Seed)) return Usage();
						i++;
						break;
					default: return Usage();
				}
			}
			if (s.ServerUrl == null || s.Key == null) return Usage();

			var host = new HostCommands(s);
			Console.WriteLine(host.Run("screen"));
			string line;
			while (!host.Quit && (line = Console.ReadLine()) != null) {
				string output = host.Run(line);
				if (output.Length > 0) Console.WriteLine(output);
			}
			if (!host.Quit) host.End();
			return 0;
		}

		static int Usage() {
			Console.Error.WriteLine("usage: host --server http://127.0.0.1:PORT --key KEY [--prefs FILE] [--seed N] [--motd-url URL]");
			return 2;
		}
	}
}
