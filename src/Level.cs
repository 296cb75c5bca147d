/*
 * Holds a level id with its parsed JSON data.
 */
using SimpleJSON;

public class Level {
	public string id;
	public JSONNode levelData;
}
