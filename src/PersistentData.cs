using UnityEngine;
using SimpleJSON;
using System.IO;

/// <summary>
/// Settings, scores and stars in one JSON file in the save folder, loaded on first use and by
/// Initialize, and written at each set. A missing value reads as null or 0.
/// </summary>
public class PersistentData {
	private static JSONNode data;

	private static string path() {
		return Application.persistentDataPath + Path.DirectorySeparatorChar + "data.json";
	}

	public static void Initialize() {
		data = File.Exists(path()) ? JSONNode.Parse(File.ReadAllText(path())) : new JSONClass();
	}

	private static JSONNode load() {
		if(data == null) {
			Initialize();
		}
		return data;
	}

	private static void save() {
		File.WriteAllText(path(), data.ToJSON(0));
	}

	public static string getValue(string key) {
		return load()[key];
	}

	public static void setValue(string key, string value) {
		load()[key] = value;
		save();
	}

	public static int getLevelScore(string level) {
		return load()["score" + level].AsInt;
	}

	public static void setLevelScore(string level, int score) {
		load()["score" + level].AsInt = score;
		save();
	}

	public static int getLevelStars(string level) {
		return load()["stars" + level].AsInt;
	}

	public static void setLevelStars(string level, int stars) {
		load()["stars" + level].AsInt = stars;
		save();
	}
}
