// A replacement for the SimpleJSON members that the game's scripts call. Parsing and indenting are handed
// to System.Text.Json; numbers are written and read in the invariant culture.
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace SimpleJSON {
	/// <summary>
	/// A value node, or the placeholder for a missing key or index: it equals null, and setting a value
	/// through it creates the object or array in its parent.
	/// </summary>
	public class JSONNode {
		string value;
		bool number;
		JSONNode parent;
		object place;

		public virtual JSONNode this[string key] {
			get { return new JSONNode { parent = this, place = key }; }
			set { create(new JSONClass())[key] = value; }
		}

		public virtual JSONNode this[int index] {
			get { return new JSONNode { parent = this, place = index }; }
			set { create(new JSONArray())[index] = value; }
		}

		public virtual int Count { get { return 0; } }

		public int AsInt {
			get { int result; int.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out result); return result; }
			set { set(value.ToString(CultureInfo.InvariantCulture)); }
		}

		public float AsFloat {
			get { float result; float.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out result); return result; }
			set { set(value.ToString(CultureInfo.InvariantCulture)); }
		}

		JSONNode create(JSONNode node) {
			if((object) parent == null) return node;
			if(place is string) parent[(string) place] = node;
			else parent[(int) place] = node;
			return node;
		}

		void set(string text) {
			JSONNode node = (object) parent == null ? this : create(new JSONNode());
			node.value = text;
			node.number = true;
		}

		public static implicit operator JSONNode(string text) { return new JSONNode { value = text }; }
		public static implicit operator string(JSONNode node) { return node == null ? null : node.value; }
		public static bool operator ==(JSONNode a, object b) { return b == null ? (object) a == null || a.parent != null : (object) a == b; }
		public static bool operator !=(JSONNode a, object b) { return !(a == b); }
		public override bool Equals(object other) { return this == other; }
		public override int GetHashCode() { return base.GetHashCode(); }

		public static JSONNode Parse(string text) {
			return from(JsonNode.Parse(text));
		}

		static JSONNode from(JsonNode json) {
			JSONNode node = new JSONNode { value = json == null ? null : json.ToJsonString(), number = true };
			if(json is JsonObject) {
				node = new JSONClass();
				foreach(var item in json.AsObject()) node[item.Key] = from(item.Value);
			}
			else if(json is JsonArray) {
				node = new JSONArray();
				foreach(JsonNode item in json.AsArray()) node[node.Count] = from(item);
			}
			else if(json != null && json.GetValueKind() == JsonValueKind.String) {
				node = json.GetValue<string>();
			}
			return node;
		}

		/// <summary>
		/// JSON text, indented by that many spaces a level; 0 writes it on one line.
		/// </summary>
		public string ToJSON(int indent) {
			string text = write();
			return indent > 0 ? JsonNode.Parse(text).ToJsonString(new JsonSerializerOptions { WriteIndented = true, IndentSize = indent }) : text;
		}

		internal virtual string write() {
			return number && value != null ? value : JsonSerializer.Serialize(value);
		}
	}

	public class JSONClass : JSONNode {
		Dictionary<string, JSONNode> items = new Dictionary<string, JSONNode>();

		public override JSONNode this[string key] {
			get { JSONNode node; return items.TryGetValue(key, out node) ? node : base[key]; }
			set { items[key] = value; }
		}

		public override int Count { get { return items.Count; } }

		internal override string write() {
			return "{" + string.Join(",", items.Select(i => JsonSerializer.Serialize(i.Key) + ":" + i.Value.write())) + "}";
		}
	}

	public class JSONArray : JSONNode {
		List<JSONNode> items = new List<JSONNode>();

		public override JSONNode this[int index] {
			get { return index >= 0 && index < items.Count ? items[index] : base[index]; }
			set { if(index >= 0 && index < items.Count) items[index] = value; else items.Add(value); }
		}

		public override int Count { get { return items.Count; } }

		internal override string write() {
			return "[" + string.Join(",", items.Select(i => i.write())) + "]";
		}
	}
}
