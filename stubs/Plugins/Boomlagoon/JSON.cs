// Stand-in for Boomlagoon JSON (JSONObject, JSONValue, JSONArray): parsed with System.Text.Json, written compactly with Utf8JsonWriter (default options, keys in insertion order).
using System;
using System.Buffers;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Text.Json;

namespace Boomlagoon.JSON {
	public enum JSONValueType { String, Number, Object, Array, Boolean, Null }

	public class JSONValue {
		public JSONValueType Type { get; private set; }
		public string Str { get; set; }
		public double Number { get; set; }
		public JSONObject Obj { get; set; }
		public JSONArray Array { get; set; }
		public bool Boolean { get; set; }

		public JSONValue(JSONValueType type) { Type = type; }
		public JSONValue(string str) { Type = JSONValueType.String; Str = str; }
		public JSONValue(double number) { Type = JSONValueType.Number; Number = number; }
		public JSONValue(JSONObject obj) { Type = obj == null ? JSONValueType.Null : JSONValueType.Object; Obj = obj; }
		public JSONValue(JSONArray array) { Type = array == null ? JSONValueType.Null : JSONValueType.Array; Array = array; }
		public JSONValue(bool boolean) { Type = JSONValueType.Boolean; Boolean = boolean; }

		public static implicit operator JSONValue(string str) { return new JSONValue(str); }
		public static implicit operator JSONValue(double number) { return new JSONValue(number); }
		public static implicit operator JSONValue(JSONObject obj) { return new JSONValue(obj); }
		public static implicit operator JSONValue(JSONArray array) { return new JSONValue(array); }
		public static implicit operator JSONValue(bool boolean) { return new JSONValue(boolean); }

		internal static JSONValue From(JsonElement e) {
			switch (e.ValueKind) {
				case JsonValueKind.String: return new JSONValue(e.GetString());
				case JsonValueKind.Number: return new JSONValue(e.GetDouble());
				case JsonValueKind.True: return new JSONValue(true);
				case JsonValueKind.False: return new JSONValue(false);
				case JsonValueKind.Object: return new JSONValue(JSONObject.From(e));
				case JsonValueKind.Array:
					var array = new JSONArray();
					foreach (var item in e.EnumerateArray()) array.Add(From(item));
					return new JSONValue(array);
				default: return new JSONValue(JSONValueType.Null);
			}
		}

		internal void Write(Utf8JsonWriter w) {
			switch (Type) {
				case JSONValueType.String: w.WriteStringValue(Str); break;
				case JSONValueType.Number:
					if (double.IsFinite(Number)) w.WriteNumberValue(Number); else w.WriteNullValue();
					break;
				case JSONValueType.Object: Obj.Write(w); break;
				case JSONValueType.Array: Array.Write(w); break;
				case JSONValueType.Boolean: w.WriteBooleanValue(Boolean); break;
				default: w.WriteNullValue(); break;
			}
		}

		internal static string Text(Action<Utf8JsonWriter> write) {
			var buffer = new ArrayBufferWriter<byte>();
			using (var w = new Utf8JsonWriter(buffer)) write(w);
			return Encoding.UTF8.GetString(buffer.WrittenSpan);
		}
	}

	public class JSONArray : IEnumerable<JSONValue> {
		readonly List<JSONValue> values = new List<JSONValue>();

		public void Add(JSONValue value) { values.Add(value); }
		public IEnumerator<JSONValue> GetEnumerator() { return values.GetEnumerator(); }
		IEnumerator IEnumerable.GetEnumerator() { return values.GetEnumerator(); }

		internal void Write(Utf8JsonWriter w) {
			w.WriteStartArray();
			foreach (var v in values) (v ?? new JSONValue(JSONValueType.Null)).Write(w);
			w.WriteEndArray();
		}
	}

	public class JSONObject {
		readonly OrderedDictionary<string, JSONValue> values = new OrderedDictionary<string, JSONValue>();

		// null when the text is not a JSON object
		public static JSONObject Parse(string jsonString) {
			if (string.IsNullOrEmpty(jsonString)) return null;
			try {
				using (var doc = JsonDocument.Parse(jsonString)) {
					return doc.RootElement.ValueKind == JsonValueKind.Object ? From(doc.RootElement) : null;
				}
			} catch (JsonException) {
				return null;
			}
		}

		internal static JSONObject From(JsonElement e) {
			var obj = new JSONObject();
			foreach (var p in e.EnumerateObject()) obj.Add(p.Name, JSONValue.From(p.Value));
			return obj;
		}

		public void Add(string key, JSONValue value) { values[key] = value; }
		public bool ContainsKey(string key) { return values.ContainsKey(key); }

		public JSONValue GetValue(string key) {
			JSONValue value;
			return values.TryGetValue(key, out value) ? value : null;
		}

		public string GetString(string key) {
			var v = GetValue(key);
			return v != null && v.Type == JSONValueType.String ? v.Str : null;
		}

		public double GetNumber(string key) {
			var v = GetValue(key);
			return v != null && v.Type == JSONValueType.Number ? v.Number : double.NaN;
		}

		public JSONObject GetObject(string key) {
			var v = GetValue(key);
			return v != null && v.Type == JSONValueType.Object ? v.Obj : null;
		}

		public JSONArray GetArray(string key) {
			var v = GetValue(key);
			return v != null && v.Type == JSONValueType.Array ? v.Array : null;
		}

		internal void Write(Utf8JsonWriter w) {
			w.WriteStartObject();
			foreach (var p in values) {
				w.WritePropertyName(p.Key);
				(p.Value ?? new JSONValue(JSONValueType.Null)).Write(w);
			}
			w.WriteEndObject();
		}

		public override string ToString() { return JSONValue.Text(Write); }
	}
}
