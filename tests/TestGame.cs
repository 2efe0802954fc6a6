// Test helper: starts the game server stand-in and the host in-process, as README's two start commands do.
using System;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using HammerQuest.Host;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// The game and prefs are process-wide statics, which is why tests run one at a time.
/// </summary>
public sealed class TestGame : IDisposable {
	/// <summary>
	/// The server and the host must share this key.
	/// </summary>
	public const string Key = "TestNetworkingKey";

	public readonly GameServer Server;
	public readonly HostCommands Host;
	public readonly string Url;

	// server: false leaves the address pointing at a port where nothing listens
	public TestGame(bool server = true, string motd = null, string prefsFile = null, int seed = 1) {
		// Port 0 lets the OS choose a free port. The listener is closed again so the server can
		// bind it.
		int port = FreePort();
		Url = "http://127.0.0.1:" + port;
		if (server) Server = GameServer.Start(port, Key, motd);
		Host = new HostCommands(new HostSettings { ServerUrl = Url, Key = Key, PrefsFile = prefsFile, Seed = seed });
	}

	// runs each command; a refused one fails the test
	public string Run(params string[] lines) {
		string last = "";
		foreach (var line in lines) {
			last = Host.Run(line);
			// The host answers a refused command with text starting "error:". The failure message
			// shows the command and that reply.
			Assert.False(last.StartsWith("error:"), line + " -> " + last);
		}
		return last;
	}

	/// <summary>
	/// Each read runs "screen" again, so the text is always current.
	/// </summary>
	public string Screen { get { return Host.Run("screen"); } }

	// registers a new player from the Welcome window and waits for the start menu
	public void Register(string name = "Tester") {
		Run("type Welcome/Form/Name " + name, "tap Welcome/Login", "wait 0.5");
	}

	public static GameObject Find(string path) { return HostCommands.FindActive(path); }

	public static int FreePort() {
		var l = new TcpListener(IPAddress.Loopback, 0);
		l.Start();
		int port = ((IPEndPoint)l.LocalEndpoint).Port;
		l.Stop();
		return port;
	}

	public void Dispose() {
		Engine.Unload();
		if (Server != null) Server.Dispose();
	}
}
