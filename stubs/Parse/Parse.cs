// A replacement for the Parse SDK's called members, with a plain stand-in for its server: the folder that
// PARSE_SERVER_DIR names, one file CLASS.json a class holding its rows as a JSON array. When the variable is
// unset or the folder is missing, every call faults, as with no connection.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Threading.Tasks;

namespace Parse {
	public class ParseObject {
		internal string className;
		internal Dictionary<string, object> data = new Dictionary<string, object>();

		public ParseObject(string className) {
			this.className = className;
		}

		public object this[string key] { get { return data[key]; } set { data[key] = value; } }

		public string ObjectId {
			get { object id; return data.TryGetValue("objectId", out id) && id != null ? id.ToString() : null; }
			set { data["objectId"] = value; }
		}

		public T Get<T>(string key) {
			return JsonSerializer.Deserialize<T>(JsonSerializer.Serialize(data[key]));
		}

		/// <summary>
		/// Adds a row, or replaces the row that has this ObjectId.
		/// </summary>
		public Task SaveAsync() {
			return Server.call(() => {
				if(ObjectId == null) ObjectId = Guid.NewGuid().ToString("N").Substring(0, 10);
				List<Dictionary<string, object>> rows = Server.rows(className);
				rows.RemoveAll(r => new ParseObject(className) { data = r }.ObjectId == ObjectId);
				rows.Add(data);
				File.WriteAllText(Server.file(className), JsonSerializer.Serialize(rows));
				return true;
			});
		}

		public static ParseQuery<ParseObject> GetQuery(string className) {
			return new ParseQuery<ParseObject>(className);
		}
	}

	public class ParseQuery<T> where T : ParseObject {
		string className;
		Dictionary<string, object> filters = new Dictionary<string, object>();

		internal ParseQuery(string className) {
			this.className = className;
		}

		public ParseQuery<T> WhereEqualTo(string key, object value) {
			filters[key] = value;
			return this;
		}

		/// <summary>
		/// Null when no row matches.
		/// </summary>
		public Task<T> FirstAsync() {
			return Server.call(() => find().FirstOrDefault());
		}

		public Task<IEnumerable<T>> FindAsync() {
			return Server.call(find);
		}

		IEnumerable<T> find() {
			return Server.rows(className)
				.Where(r => filters.All(f => r.ContainsKey(f.Key) && JsonSerializer.Serialize(r[f.Key]) == JsonSerializer.Serialize(f.Value)))
				.Select(r => (T) new ParseObject(className) { data = r })
				.ToList();
		}
	}

	public class ParseConfig {
		public static Task<ParseConfig> GetAsync() {
			return Server.call(() => new ParseConfig());
		}
	}

	public static class ParseAnalytics {
		/// <summary>
		/// Kept as a row of the class that the event names.
		/// </summary>
		public static Task TrackEventAsync(string name, IDictionary<string, string> dimensions) {
			ParseObject row = new ParseObject(name);
			foreach(var dimension in dimensions) row[dimension.Key] = dimension.Value;
			return row.SaveAsync();
		}
	}

	static class Server {
		static readonly object gate = new object();

		/// <summary>
		/// Runs on a pool thread behind one lock; faults when there is no server folder.
		/// </summary>
		internal static Task<T> call<T>(Func<T> work) {
			return Task.Run(() => {
				string dir = Environment.GetEnvironmentVariable("PARSE_SERVER_DIR");
				if(dir == null || !Directory.Exists(dir)) throw new IOException("no connection to the server");
				lock(gate) return work();
			});
		}

		internal static string file(string className) {
			return Path.Combine(Environment.GetEnvironmentVariable("PARSE_SERVER_DIR"), className + ".json");
		}

		internal static List<Dictionary<string, object>> rows(string className) {
			string path = file(className);
			return File.Exists(path) ? JsonSerializer.Deserialize<List<Dictionary<string, object>>>(File.ReadAllText(path)) : new List<Dictionary<string, object>>();
		}
	}
}
