// Stand-in for Unity's UnityEngine: PlayerPrefs kept in a JSON file the host names (else in memory), plain and headless.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;

namespace UnityEngine {
	/// <summary>
	/// Keeps prefs in one dictionary that is read from the JSON file at FilePath on first use, and
	/// read again whenever FilePath changes. Values are sorted into int, float and string sections.
	/// Save writes the dictionary back after each set or delete. A key read as the wrong type gives
	/// the default.
	/// </summary>
	public static class PlayerPrefs {
		static Dictionary<string, object> prefs;
		static string loadedFrom;

		// Stand-in: the file the prefs live in; null keeps them in memory only. Every change is written through.
		public static string FilePath { get; set; }

		// Stand-in: forget what was loaded; the next call reads FilePath again.
		public static void Reset() { prefs = null; }

		static Dictionary<string, object> Prefs {
			get {
				if (prefs != null && loadedFrom == FilePath) return prefs;
				prefs = new Dictionary<string, object>();
				loadedFrom = FilePath;
				if (FilePath != null && File.Exists(FilePath)) {
					using var doc = JsonDocument.Parse(File.ReadAllText(FilePath));
					foreach (var section in doc.RootElement.EnumerateObject())
						foreach (var p in section.Value.EnumerateObject())
							prefs[p.Name] = section.Name == "int" ? p.Value.GetInt32() : section.Name == "float" ? p.Value.GetSingle() : (object)p.Value.GetString();
				}
				return prefs;
			}
		}

		static T Get<T>(string key, T defaultValue) { return Prefs.TryGetValue(key, out var v) && v is T t ? t : defaultValue; }
		static void Set(string key, object value) { Prefs[key] = value; Save(); }

		public static int GetInt(string key) { return Get(key, 0); }
		public static int GetInt(string key, int defaultValue) { return Get(key, defaultValue); }
		public static float GetFloat(string key) { return Get(key, 0f); }
		public static float GetFloat(string key, float defaultValue) { return Get(key, defaultValue); }
		public static string GetString(string key) { return Get(key, ""); }
		public static string GetString(string key, string defaultValue) { return Get(key, defaultValue); }
		public static void SetInt(string key, int value) { Set(key, value); }
		public static void SetFloat(string key, float value) { Set(key, value); }
		public static void SetString(string key, string value) { Set(key, value); }
		public static bool HasKey(string key) { return Prefs.ContainsKey(key); }
		public static void DeleteKey(string key) { if (Prefs.Remove(key)) Save(); }
		public static void DeleteAll() { Prefs.Clear(); Save(); }

		// Writes {"int":{...},"float":{...},"string":{...}}.
		public static void Save() {
			if (FilePath == null) return;
			var p = Prefs;
			var doc = new Dictionary<string, object> {
				["int"] = p.Where(e => e.Value is int).ToDictionary(e => e.Key, e => e.Value),
				["float"] = p.Where(e => e.Value is float).ToDictionary(e => e.Key, e => e.Value),
				["string"] = p.Where(e => e.Value is string).ToDictionary(e => e.Key, e => e.Value)
			};
			var dir = Path.GetDirectoryName(Path.GetFullPath(FilePath));
			Directory.CreateDirectory(dir);
			File.WriteAllText(FilePath, JsonSerializer.Serialize(doc, new JsonSerializerOptions { WriteIndented = true }));
		}
	}
}
