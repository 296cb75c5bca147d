/*
 * Runs the game headlessly: each test loads a scene, advances simulated time with Engine.run and
 * drives objects through SendMessage, then checks scene objects, static game state and files on
 * disk. Save data goes to a temporary folder named by PERSISTENT_DATA_PATH, and the server is a
 * temporary folder of JSON files named by PARSE_SERVER_DIR, read back one file per class name.
 * Parallel runs are switched off because the tests share the game's static fields and process-wide
 * environment variables. Small helpers build level JSON as strings so each test can describe its
 * own map.
 */
using System;
using System.IO;
using System.Reflection;
using System.Threading.Tasks;
using SimpleJSON;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class GameTests {
	/// <summary>
	/// xUnit builds a new instance for each test, so each test gets two fresh temporary folders.
	/// </summary>
	string save = Directory.CreateTempSubdirectory().FullName;
	string server = Directory.CreateTempSubdirectory().FullName;

	// Each test has its own save folder and server folder; the game's static state starts anew.
	public GameTests() {
		Scenes.register();
		// The environment variables are set before PersistentData.Initialize runs, so
		// initialization sees this test's folders.
		Environment.SetEnvironmentVariable("PERSISTENT_DATA_PATH", save);
		Environment.SetEnvironmentVariable("PARSE_SERVER_DIR", server);
		// Clears the private static userId by reflection, so an id cached by an earlier test does
		// not carry into this one.
		typeof(GameConfig).GetField("userId", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
		PersistentData.Initialize();
		EntryManager.lastMapState = EntryManager.LastMapState.NotPlayed;
		Scorer.levelName = "1";
	}

	/// <summary>
	/// Builds a level document; for example, level(2, 0, item("pickup", 6, 6)) gives
	/// {"map":{"speed":2,"startingPlayerColor":0,"obstacles":[{...}]}}. TrimEnd drops the comma
	/// after the last item, and an empty string gives an empty obstacles array.
	/// </summary>
	static string level(float speed, int color, string obstacles) {
		return "{\"map\":{\"speed\":" + speed + ",\"startingPlayerColor\":" + color + ",\"obstacles\":[" + obstacles.TrimEnd(',') + "]}}";
	}

	/// <summary>
	/// Each item ends with a comma so items can be joined by plain concatenation before level trims
	/// the last one.
	/// </summary>
	static string item(string id, float x, float y, float rotation = 0, float speed = 0) {
		return "{\"id\":\"" + id + "\",\"posX\":" + x + ",\"posY\":" + y + ",\"verticalRotationSpeed\":" + rotation + ",\"speed\":" + speed + ",\"scale\":1},";
	}

	static GameObject find(string name) { return GameObject.Find(name); }
	static void send(string name, string method, string argument = null) { find(name).SendMessage(method, argument); }
	/// <summary>
	/// Returns the whole JSON text stored for one server class, such as Login or Event.
	/// </summary>
	string rows(string className) { return File.ReadAllText(Path.Combine(server, className + ".json")); }

	/// <summary>
	/// Parses the Event rows on each call and returns the first row whose type matches, or null if
	/// none does.
	/// </summary>
	JSONNode eventRow(string type) {
		JSONNode events = JSONNode.Parse(rows("Event"));
		for(int i = 0; i < events.Count; i++) {
			if((string) events[i]["type"] == type) return events[i];
		}
		return null;
	}

	/// <summary>
	/// Two seconds of simulated time is what these tests allow for startup to reach the main menu.
	/// </summary>
	static void menu() {
		Engine.load("menu");
		Engine.run(2);
	}

	/// <summary>
	/// Stores the map as level name through GameConfig.updateLevel before PlayLevel, so the game
	/// plays this map instead of a saved one.
	/// </summary>
	static void play(string name, string map) {
		menu();
		GameConfig.updateLevel(int.Parse(name), map);
		send("Entry", "PlayLevel", name);
		Engine.run(0.2f);
	}

	[Fact]
	public void OfflineStartWritesLevelsAndUserIdAtFullVolume() {
		// With no server folder the game starts offline and falls back to the levels shipped with
		// the build.
		Environment.SetEnvironmentVariable("PARSE_SERVER_DIR", null);
		menu();
		Assert.NotNull(find("mainMenuPanel"));
		string shipped = Path.Combine(AppContext.BaseDirectory, "levels", "12.json");
		Assert.Equal(File.ReadAllText(shipped), File.ReadAllText(Path.Combine(save, "12.json")));
		// The generated user id saved in data.json is seven characters long.
		Assert.Equal(7, ((string) JSONNode.Parse(File.ReadAllText(Path.Combine(save, "data.json")))["id"]).Length);
		Assert.All(find("Entry").GetComponents<AudioSource>(), a => Assert.Equal(1, a.volume));
	}

	[Fact]
	public void OnlineStartDownloadsLevelsAndSavesLoginRows() {
		string levels = "";
		// Builds server rows for levels 1 to 12, each with a recognisable map text.
		for(int i = 1; i < 13; i++) levels += "{\"mapId\":\"" + i + "\",\"map\":\"server map " + i + "\"},";
		File.WriteAllText(Path.Combine(server, "levels.json"), "[" + levels.TrimEnd(',') + "]");
		menu();
		Assert.NotNull(find("mainMenuPanel"));
		Assert.Equal("server map 5", File.ReadAllText(Path.Combine(save, "5.json")));
		Assert.Contains(GameConfig.getUserId(), rows("Login"));
		Assert.NotNull(eventRow("login"));
	}

	[Fact]
	public void ServerLackingALevelKeepsTheShippedOneAndOpensTheMenu() {
		// An empty server list leaves level 5 as the shipped copy.
		File.WriteAllText(Path.Combine(server, "levels.json"), "[]");
		menu();
		Assert.NotNull(find("mainMenuPanel"));
		Assert.Equal(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "levels", "5.json")), File.ReadAllText(Path.Combine(save, "5.json")));
	}

	[Fact]
	public void MenuActionsOpenPanelsAndPlayFx() {
		menu();
		send("Entry", "PerformAction", "credits");
		Assert.NotNull(find("creditsPanel"));
		send("Entry", "PerformAction", "selector");
		Assert.NotNull(find("levelSelector"));
		send("Entry", "PerformAction", "mainmenu");
		Assert.NotNull(find("mainMenuPanel"));
		Assert.Null(find("levelSelector"));
		send("Entry", "ButtonPressed");
		Assert.True(EntryManager.instance.fx.isPlaying);
		// The credits event row shows up only after simulated time has passed, so the test runs a
		// second before reading it.
		Engine.run(1);
		Assert.NotNull(eventRow("credits"));
	}

	[Fact]
	public void LevelSelectorOpensALevelAfterAScoreAndShowsBest() {
		// A score on level 1 unlocks level 2 in the selector, while level 3 stays hidden.
		PersistentData.setLevelScore("1", 50);
		PersistentData.setLevelStars("1", 2);
		menu();
		send("Entry", "PerformAction", "selector");
		LevelSelectButton first = EntryManager.levelSelectButtons["1"];
		Assert.Equal("50", first.score.text);
		Assert.True(first.star2.activeSelf);
		Assert.False(first.star3.activeSelf);
		Assert.NotNull(find("level2"));
		Assert.Null(find("level3"));
	}

	[Fact]
	public void SoundTogglesSwitchAndAreKept() {
		menu();
		send("Entry", "ToggleMusic");
		send("Entry", "ToggleFx");
		// Loading the menu again shows the muted volumes were saved, not just set on the live
		// sources.
		menu();
		Assert.Equal(0, EntryManager.instance.music.volume);
		Assert.Equal(0, EntryManager.instance.fx.volume);
		send("Entry", "ToggleMusic");
		Assert.Equal(1, EntryManager.instance.music.volume);
	}

	/// <summary>
	/// Returns the first direct child of Map whose tag matches, or null; obstacles are found by
	/// tag.
	/// </summary>
	static Transform child(string tag) {
		foreach(Transform t in find("Map").transform) {
			if(t.gameObject.tag == tag) return t;
		}
		return null;
	}

	[Fact]
	public void PlayingALevelScrollsMovesAndJumps() {
		play("2", level(2, 0, item("fan1", 4, 6, 90, 1) + item("pickup", 6, 6) + item("powerup", 0, 2) + item("levelend", 40, 5)));
		Engine.run(1);
		Assert.Equal("2", (string) JSONNode.Parse(eventRow("startLevel")["params"])["level"]);
		Assert.True(find("Map").transform.position.x < 5);
		Assert.True(find("layer1").transform.position.x < 0);
		Assert.True(find("progression").GetComponent<Slider>().value > -5 / 40f);
		Assert.True(child("fan1").localPosition.x < 4);
		Assert.True(child("fan1").eulerAngles.z > 0);
		Assert.True(child("pickup").eulerAngles.y > 0);
		// A jump from the ground height of 2 rises above it within 0.3 s and lands back at exactly
		// 2 a second later; the powerup at (0, 2) is still there.
		send("Background", "OnActionBegin");
		Engine.run(0.3f);
		Assert.True(PlayerController.instance.transform.position.y > 2);
		Engine.run(1);
		Assert.Equal(2, PlayerController.instance.transform.position.y);
		Assert.NotNull(child("powerup"));
	}

	[Theory]
	[InlineData(3, 1)]
	[InlineData(0, 0)]
	public void GreenGlassesPullPickupsIn(int color, int collected) {
		play("1", level(2, color, item("pickup", 0, 5) + item("levelend", 40, 5)));
		Assert.Equal(color, PlayerController.instance.color);
		Engine.run(1.5f);
		Assert.Equal(collected, Scorer.collectedPickups);
	}

	[Theory]
	[InlineData("11", true)]
	[InlineData("12", false)]
	public void WinningKeepsOnlyBetterResultsAndOpensTheNextLevel(string name, bool next) {
		// Three saved stars outrank the single star this run earns, so the stored stars stay at 3.
		PersistentData.setLevelStars(name, 3);
		// The pickup at (0, 2) is collected for a score of 10, and the one at (1, 8) is missed,
		// giving leftPickups 1.
		play(name, level(10, 0, item("pickup", 0, 2) + item("pickup", 1, 8) + item("levelend", 4, 5)));
		Engine.run(1.5f);
		Assert.NotNull(find("winScreen"));
		Assert.Equal("10", EntryManager.instance.scoreText.text);
		Assert.Equal(10, PersistentData.getLevelScore(name));
		Assert.Equal(3, PersistentData.getLevelStars(name));
		Assert.True(EntryManager.instance.star3.gameObject.activeSelf);
		Assert.Equal(1, Scorer.earnedStars);
		Assert.Equal(next, EntryManager.instance.nextButton.activeSelf);
		Assert.Equal(1, JSONNode.Parse(eventRow("win")["params"])["leftPickups"].AsInt);
		send("Entry", "PerformAction", "selector");
		Assert.Equal(next, find("level12") != null);
	}

	[Fact]
	public void HittingAnObstacleShowsTheLoseScreenAndReplayPlaysAgain() {
		// The pipe sits on the player's path at height 2, so the player hits it within a second.
		play("4", level(10, 0, item("pipe1d", 0, 2) + item("levelend", 40, 5)));
		Engine.run(1);
		Assert.NotNull(find("loseScreen"));
		send("Entry", "PerformAction", "replay");
		Engine.run(0.2f);
		Assert.Equal("4", Scorer.levelName);
		Assert.NotNull(find("Map"));
	}

	[Fact]
	public void NextPlaysTheNextLevelAndOpensTheSelectorAfterTheLast() {
		// From level 12, next opens the selector and keeps the name at 12; from level 3 it plays
		// level 4.
		Scorer.levelName = "12";
		menu();
		send("Entry", "PerformAction", "next");
		Engine.run(0.2f);
		Assert.NotNull(find("levelSelector"));
		Assert.Equal("12", Scorer.levelName);
		Scorer.levelName = "3";
		send("Entry", "PerformAction", "next");
		Engine.run(0.2f);
		Assert.Equal("4", Scorer.levelName);
		Assert.NotNull(find("Map"));
	}

	[Theory]
	[InlineData(EntryManager.LastMapState.PlayNext, "12", "1", "Map")]
	[InlineData(EntryManager.LastMapState.Replay, "5", "5", "Map")]
	[InlineData(EntryManager.LastMapState.showlevelSelect, "5", "5", "levelSelector")]
	public void MenuSceneOpensWhatTheLastMapStateAsks(EntryManager.LastMapState state, string name, string played, string shown) {
		// The menu is loaded once first, so the second load is the one that acts on the state set
		// here.
		menu();
		EntryManager.lastMapState = state;
		Scorer.levelName = name;
		Engine.load("menu");
		Engine.run(0.2f);
		Assert.Equal(played, Scorer.levelName);
		Assert.NotNull(find(shown));
	}

	[Fact]
	public void EditorSavesWhatItLoadedAsLevelN() {
		// levelToSaveName chooses the output file, here 7.json in the save folder.
		Scenes.levelToSaveName = "7";
		Engine.load("editor");
		send("MapUtils", "loadMapFromString", level(0, 0, item("bolt", 2, 3) + item("fan2", 6, 4)));
		Engine.run(0.1f);
		send("MapUtils", "saveMap");
		JSONNode saved = JSONNode.Parse(File.ReadAllText(Path.Combine(save, "7.json")))["map"]["obstacles"];
		Assert.Equal(2, saved.Count);
		Assert.Equal("fan2", (string) saved[1]["id"]);
		// The fan loaded at x = 6 is saved with posX 11.
		Assert.Equal(11, saved[1]["posX"].AsFloat);
	}

	[Fact]
	public async Task NetworkingAnswersFromTheServer() {
		// Level 2 appears twice; both downloadMap and downloadMaps return the first row, "two".
		File.WriteAllText(Path.Combine(server, "levels.json"), "[{\"mapId\":\"2\",\"map\":\"two\"},{\"mapId\":\"2\",\"map\":\"again\"}]");
		var online = new TaskCompletionSource<bool>();
		Networking.hasInternet(b => online.SetResult(b));
		Assert.True(await online.Task);
		var map = new TaskCompletionSource<string>();
		Networking.downloadMap("2", m => map.SetResult(m));
		Assert.Equal("two", await map.Task);
		// downloadMap also stores the downloaded map, so GameConfig returns it afterwards.
		Assert.Equal("two", GameConfig.getLevel(2));
		var maps = new TaskCompletionSource<System.Collections.Generic.Dictionary<int, string>>();
		Networking.downloadMaps(m => maps.SetResult(m));
		// WaitAsync makes a callback that never fires fail the test after five seconds instead of
		// hanging it.
		Assert.Equal("two", (await maps.Task.WaitAsync(TimeSpan.FromSeconds(5)))[2]);
		var missing = new TaskCompletionSource<string>();
		Networking.downloadMap("3", m => missing.SetResult(m));
		// An id with no server row gives a null map.
		Assert.Null(await missing.Task.WaitAsync(TimeSpan.FromSeconds(5)));
		// Without the server folder, hasInternet reports false and downloadMaps gives null.
		Environment.SetEnvironmentVariable("PARSE_SERVER_DIR", null);
		var offline = new TaskCompletionSource<bool>();
		Networking.hasInternet(b => offline.SetResult(b));
		Assert.False(await offline.Task);
		var offlineMaps = new TaskCompletionSource<System.Collections.Generic.Dictionary<int, string>>();
		Networking.downloadMaps(m => offlineMaps.SetResult(m));
		Assert.Null(await offlineMaps.Task.WaitAsync(TimeSpan.FromSeconds(5)));
	}

	[Fact]
	public void CameraViewStartsAtZeroAndShakeSnapsBack() {
		play("1", level(0, 0, ""));
		Transform camera = CameraController.instance.transform;
		// The camera starts at 5 * 1920 / 1080, about 8.889, compared to three decimal places.
		Assert.Equal(5 * 1920 / 1080f, camera.position.x, 3);
		CameraController.instance.shake(1, 0.2f);
		Engine.run(0.1f);
		// During the 0.2 s shake the camera is away from its start; by 0.3 s it is back.
		Assert.NotEqual(5 * 1920 / 1080f, camera.position.x);
		Engine.run(0.2f);
		Assert.Equal(5 * 1920 / 1080f, camera.position.x, 3);
	}

	[Fact]
	public void DropGlassesFallAndHideOutOfView() {
		play("1", level(0, 0, ""));
		// Placed at height 0.2, the glasses have fallen after 0.05 s and are switched off after
		// 0.15 s in total.
		DropGlasses.instance.transform.position = new Vector3(3, 0.2f, 0);
		Engine.run(0.05f);
		Assert.True(DropGlasses.instance.transform.position.y < 0.2f);
		Engine.run(0.1f);
		Assert.False(DropGlasses.instance.gameObject.activeSelf);
		DropGlasses.instance.setColor(3);
		Assert.Equal(3, DropGlasses.instance.GetComponent<Animator>().GetInteger("color"));
	}

	[Fact]
	public void LevelEndCollidersWaitForTheView() {
		// With speed 10 and the level end at x = 15, its collider is off at the start and on after
		// 0.6 s.
		play("1", level(10, 0, item("levelend", 15, 5)));
		Assert.False(LevelEnd.instance.GetComponent<BoxCollider2D>().enabled);
		Engine.run(0.6f);
		Assert.True(LevelEnd.instance.GetComponent<BoxCollider2D>().enabled);
	}
}
