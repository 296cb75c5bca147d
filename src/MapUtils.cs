/*
 * Builds a level from JSON text and writes the current layout back. loadMapFromString clears the
 * map root and creates the prefab for each known obstacle id. It then configures the prefab,
 * numbers pickups and returns the level-end x; startLevel applies the speed 0.3 s later. saveMap
 * writes each Obstacle in the same JSON shape to GameConfig and disk.
 */
using UnityEngine;
using SimpleJSON;
using Parse;

public class MapUtils : MonoBehaviour {
	public enum StartingPlayerColor { NOGLASS, REDGLASS, YELLOWGLASS, GREENGLASS }

	public static MapUtils instance;
	public string levelToSaveName;
	public GameObject obstacles;
	public GameObject fan1;
	public GameObject fan2;
	public GameObject fan3;
	public GameObject pipe1u;
	public GameObject pipe1d;
	public GameObject pipe2u;
	public GameObject pipe2d;
	public GameObject bolt;
	public GameObject pickup;
	public GameObject powerup;
	public GameObject levelend;
	public StartingPlayerColor startingPlayerColor = StartingPlayerColor.NOGLASS;
	private string _levelData;
	private float levelSpeed = 0.0f;

	// Use this for initialization
	void Awake () {
		instance = this;
	}

	/// <summary>
	/// An unknown id is logged and gives null, which makes the loader skip that obstacle.
	/// </summary>
	GameObject tagToGameObject(string objtag) {
		switch(objtag) {
			case "fan1":
				return fan1;
			case "fan2":
				return fan2;
			case "fan3":
				return fan3;
			case "pipe1u":
				return pipe1u;
			case "pipe1d":
				return pipe1d;
			case "pipe2u":
				return pipe2u;
			case "pipe2d":
				return pipe2d;
			case "bolt":
				return bolt;
			case "pickup" :
				return pickup;
			case "powerup" :
				return powerup;
			case "levelend" :
				return levelend;
			default:
				Debug.Log("game object non existent: " + objtag );
			break;
		}
		return null;
	}

	public float loadMapFromString(string levelData) {
		float endPosition = 1;
		Time.timeScale = 0;
		Scorer.numPickups = 0;
		// Old children are removed by delayed Destroy, so they still exist while new obstacles are
		// added.
		foreach(Transform trm in MapController.instance.transform.GetComponentInChildren<Transform>()) {
			Destroy(trm.gameObject , 0.01f);
		}

		JSONNode map = JSONNode.Parse(levelData);
		// Text with no top-level map key builds nothing and returns 1.
		if(map["map"] != null) {
			PlayerController.instance.color = map["map"]["startingPlayerColor"].AsInt;
			for(int i = 0; i < map["map"]["obstacles"].Count; i ++) {
				JSONNode jsonObstacle = map["map"]["obstacles"][i];
				if(tagToGameObject(jsonObstacle["id"]) != null) {
					GameObject go = tagToGameObject(jsonObstacle["id"]);
					// The last level end in the list sets the returned end x; with none it stays
					// 1.
					if(go == levelend) {
						endPosition = jsonObstacle["posX"].AsFloat;
					}
					Instantiate( go , new Vector3(jsonObstacle["posX"].AsFloat , jsonObstacle["posY"].AsFloat , 0) , go.transform.rotation);
					// Obstacle.instance, read right after Instantiate, is treated as the new
					// object. It gets the JSON id as its tag, its speeds, the map root as parent
					// and a uniform scale.
					Obstacle.instance.gameObject.tag = jsonObstacle["id"];
					Obstacle.instance.speed = jsonObstacle["speed"].AsFloat;
					Obstacle.instance.verticalRotationSpeed = jsonObstacle["verticalRotationSpeed"].AsFloat;
					Obstacle.instance.transform.SetParent(MapController.instance.transform);
					Obstacle.instance.transform.localScale = new Vector3(jsonObstacle["scale"].AsFloat , jsonObstacle["scale"].AsFloat , 1);
					Pickup pick = Obstacle.instance.gameObject.GetComponent<Pickup>();
					// Pickups are numbered 1, 2, 3 in JSON order, leaving numPickups as their
					// total.
					if(pick != null) {
						Scorer.numPickups ++;
						pick.id = Scorer.numPickups;
					}
				}
			}
			levelSpeed = map["map"]["speed"].AsFloat;
			Invoke("startLevel" , 0.3f);
			MapController.instance.transform.position = new Vector3(5 , 0 , 0);
		}
		Time.timeScale = 1;
		return endPosition;
	}

	private void startLevel() {
		MapController.instance.speed = levelSpeed;
	}

	public void saveMap() {
		Time.timeScale = 0;
		int i = 0;
		JSONClass map = new JSONClass();

		map["map"]["speed"].AsFloat = MapController.instance.speed;
		map["map"]["startingPlayerColor"].AsInt = (int) startingPlayerColor;
		foreach(Transform child in obstacles.transform) {
			Obstacle obs = child.gameObject.GetComponent<Obstacle>(); 
			// Children without an Obstacle are skipped and take no index.
			if(obs == null) continue;
			map["map"]["obstacles"][i]["id"] = child.gameObject.tag;
			map["map"]["obstacles"][i]["posX"].AsFloat = child.position.x;
			map["map"]["obstacles"][i]["posY"].AsFloat = child.position.y;
			map["map"]["obstacles"][i]["verticalRotationSpeed"].AsFloat = obs.verticalRotationSpeed;
			map["map"]["obstacles"][i]["speed"].AsFloat = obs.speed;
			// i advances only on this last field, so all six fields go to the same entry.
			map["map"]["obstacles"][i++]["scale"].AsFloat = obs.transform.localScale.x;
		}

		saveData(map.ToJSON(0));
	}


	
	private void saveData(string data)
	{
		int levelNum = 0;
		// A name that is not a number gives level 0, which saveLevels never writes, since it
		// covers only 1 to 12.
		int.TryParse(levelToSaveName, out levelNum);
		GameConfig.updateLevel(levelNum, data);
		GameConfig.saveLevels();
		Time.timeScale = 1;
	}

	

	private void sendData(string data) {
		Debug.Log("sending data: " + data);
		ParseQuery<ParseObject> query = ParseObject.GetQuery("levels")
			.WhereEqualTo("mapId", levelToSaveName);
		// Finds the row for this map id and saves a new object carrying that row's ObjectId with
		// the map text.
		query.FirstAsync().ContinueWith(t => {
			ParseObject result = t.Result;
			ParseObject newparseObject = new ParseObject("levels");
			newparseObject.ObjectId = result.ObjectId;
			newparseObject["mapId"] = levelToSaveName;
			newparseObject["map"] = data;
			newparseObject.SaveAsync();
				Debug.Log("level: " + levelToSaveName + " id: " + newparseObject.ObjectId);
		});
	}
}
