// Stand-in for Hammer Quest's web back end: an HttpListener on 127.0.0.1 serving /Unity/{action}[/{id}] and /home/getmotd, players kept in memory.
using System;
using System.Buffers;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading;

public sealed class GameServer : IDisposable {
	class Player {
		public Guid Id;
		public string Name, DeviceId, Hammer, Armor;
		public double Score, TotalChests, TotalDistance;
		public JsonArray Hammers = new JsonArray(), Armors = new JsonArray();
	}

	readonly HttpListener listener = new HttpListener();
	readonly Thread thread;
	readonly string key, motd;
	readonly List<Player> players = new List<Player>();
	readonly List<string> received = new List<string>();

	// what the server received, in order, for tests to check: "METHOD /path body"
	public List<string> Received { get { lock (received) return received.ToList(); } }

	public int Port { get; private set; }
	public string Url { get { return "http://127.0.0.1:" + Port + "/"; } }

	// port 0 picks a free port
	public static GameServer Start(int port, string key, string motd) {
		return new GameServer(port, key, motd);
	}

	GameServer(int port, string key, string motd) {
		if (port == 0) {
			var probe = new TcpListener(IPAddress.Loopback, 0);
			probe.Start();
			port = ((IPEndPoint)probe.LocalEndpoint).Port;
			probe.Stop();
		}
		Port = port;
		this.key = key ?? "";
		this.motd = motd;
		listener.Prefixes.Add(Url);
		listener.Start();
		thread = new Thread(Serve) { IsBackground = true, Name = "GameServer" };
		thread.Start();
	}

	public void Stop() {
		if (listener.IsListening) listener.Stop();
		listener.Close();
	}

	public void Dispose() { Stop(); }

	void Serve() {
		while (true) {
			HttpListenerContext ctx;
			try {
				ctx = listener.GetContext();
			} catch (Exception) {
				return; // stopped
			}
			try {
				Handle(ctx);
			} catch (Exception e) {
				Console.Error.WriteLine("GameServer: " + e.Message);
				try { ctx.Response.Abort(); } catch (Exception) { }
			}
		}
	}

	void Handle(HttpListenerContext ctx) {
		var request = ctx.Request;
		string body;
		using (var reader = new StreamReader(request.InputStream, Encoding.UTF8)) body = reader.ReadToEnd();
		lock (received) received.Add(request.HttpMethod + " " + request.Url.AbsolutePath + (body.Length > 0 ? " " + body : ""));
		var parts = request.Url.AbsolutePath.Trim('/').Split('/');
		string answer;
		if (parts.Length == 2 && parts[0].Equals("home", StringComparison.OrdinalIgnoreCase) && parts[1].Equals("getmotd", StringComparison.OrdinalIgnoreCase)) {
			answer = string.IsNullOrEmpty(motd) ? "" : Write(new JsonObject { ["Content"] = motd });
		} else if (parts.Length >= 2 && parts.Length <= 3 && parts[0].Equals("Unity", StringComparison.OrdinalIgnoreCase)) {
			lock (players) answer = Write(Unity(request.HttpMethod, parts[1], parts.Length == 3 ? parts[2] : null, body, request.Headers["Checksum"]));
		} else {
			ctx.Response.StatusCode = 404;
			answer = "Not found";
		}
		var bytes = Encoding.UTF8.GetBytes(answer);
		ctx.Response.ContentType = answer.Length > 0 && answer[0] == '{' ? "application/json" : "text/plain";
		ctx.Response.ContentLength64 = bytes.Length;
		ctx.Response.OutputStream.Write(bytes, 0, bytes.Length);
		ctx.Response.Close();
	}

	static JsonObject Answer(int statusCode, JsonNode content) {
		return new JsonObject { ["StatusCode"] = statusCode, ["Content"] = content };
	}

	JsonObject Unity(string method, string action, string id, string body, string checksum) {
		bool post = method == "POST";
		JsonObject json = null;
		if (body.Length > 0) {
			if (checksum != Hash(body)) return Answer(400, "Invalid checksum");
			try {
				json = JsonNode.Parse(body) as JsonObject;
			} catch (JsonException) { }
			if (json == null) return Answer(400, "Invalid JSON");
		}
		switch (action.ToLowerInvariant()) {
			case "register": return post && id == null ? Register(json) : Answer(405, "Use POST /Unity/Register");
			case "leaderboard": return !post && id == null ? Leaderboard() : Answer(405, "Use GET /Unity/Leaderboard");
		}
		Guid guid;
		var player = Guid.TryParse(id, out guid) ? players.FirstOrDefault(p => p.Id == guid) : null;
		switch (action.ToLowerInvariant()) {
			case "sethammers":
			case "setarmors":
			case "setstats":
				if (!post || json == null) return Answer(405, "Use POST /Unity/" + action + "/{id} with a JSON body");
				if (player == null) return Answer(404, "Player not found");
				return action.ToLowerInvariant() == "setstats" ? SetStats(player, json) : SetGear(player, json, action.ToLowerInvariant() == "sethammers" ? "Hammer" : "Armor");
			case "gethighscore":
				if (post) return Answer(405, "Use GET /Unity/GetHighscore/{id}");
				if (player == null) return Answer(404, "Player not found");
				return Answer(200, Rank(player, Ranked().IndexOf(player) + 1));
		}
		return Answer(404, "Unknown action " + action);
	}

	JsonObject Register(JsonObject json) {
		var name = Text(json, "Name");
		var device = Text(json, "DeviceId");
		if (string.IsNullOrEmpty(name) || string.IsNullOrEmpty(device)) return Answer(400, "Name and DeviceId are required");
		var known = players.FirstOrDefault(p => p.DeviceId == device);
		if (known != null) {
			var stats = Stats(known);
			var answer = Answer(200, stats);
			answer["Checksum"] = Hash(Write(stats));
			return answer;
		}
		if (players.Any(p => string.Equals(p.Name, name, StringComparison.OrdinalIgnoreCase))) return Answer(409, "Name is already taken");
		var player = new Player { Id = Guid.NewGuid(), Name = name, DeviceId = device };
		players.Add(player);
		return Answer(201, player.Id.ToString());
	}

	JsonObject SetStats(Player player, JsonObject json) {
		double score, chests, distance;
		if (!Number(json, "Score", out score) || !Number(json, "TotalChests", out chests) || !Number(json, "TotalDistance", out distance))
			return Answer(400, "Score, TotalChests and TotalDistance must be numbers");
		player.Score = score;
		player.TotalChests = chests;
		player.TotalDistance = distance;
		return Answer(200, Stats(player));
	}

	// SetHammers {"Hammers":[{"Id","Level"}],"Hammer"} or SetArmors {"Armors":[...],"Armor"}
	JsonObject SetGear(Player player, JsonObject json, string kind) {
		var list = json[kind + "s"] as JsonArray;
		var current = Text(json, kind);
		if (list == null || current == null || list.Any(i => !(i is JsonObject item) || Text(item, "Id") == null))
			return Answer(400, kind + "s must be a list of {Id, Level} and " + kind + " an id");
		list = (JsonArray)list.DeepClone();
		if (kind == "Hammer") {
			player.Hammers = list;
			player.Hammer = current;
		} else {
			player.Armors = list;
			player.Armor = current;
		}
		return Answer(200, new JsonObject { [kind + "s"] = list.DeepClone(), [kind] = current });
	}

	JsonObject Leaderboard() {
		var ranked = Ranked();
		return Answer(200, new JsonArray(ranked.Take(10).Select((p, i) => (JsonNode)Rank(p, i + 1)).ToArray()));
	}

	List<Player> Ranked() {
		return players.OrderByDescending(p => p.Score).ToList(); // stable: equal scores keep the order of registration
	}

	static JsonObject Rank(Player p, int place) {
		return new JsonObject { ["Name"] = p.Name, ["Place"] = place, ["Score"] = p.Score };
	}

	static JsonObject Stats(Player p) {
		return new JsonObject { ["Id"] = p.Id.ToString(), ["Score"] = p.Score, ["TotalChests"] = p.TotalChests, ["TotalDistance"] = p.TotalDistance };
	}

	static string Text(JsonObject json, string name) {
		var node = json == null ? null : json[name] as JsonValue;
		string text;
		return node != null && node.TryGetValue(out text) ? text : null;
	}

	static bool Number(JsonObject json, string name, out double value) {
		value = 0;
		var node = json[name] as JsonValue;
		return node != null && node.GetValueKind() == JsonValueKind.Number && node.TryGetValue(out value);
	}

	// HMAC-MD5 (base64) with the networking key, as the game's StringExtensions.GenerateMD5Hash
	string Hash(string text) {
		using (var hmac = new HMACMD5(Encoding.UTF8.GetBytes(key))) return Convert.ToBase64String(hmac.ComputeHash(Encoding.UTF8.GetBytes(text)));
	}

	// compact JSON, Utf8JsonWriter with default options (as the game's JSONObject.ToString)
	static string Write(JsonNode node) {
		var buffer = new ArrayBufferWriter<byte>();
		using (var w = new Utf8JsonWriter(buffer)) node.WriteTo(w);
		return Encoding.UTF8.GetString(buffer.WrittenSpan);
	}
}
