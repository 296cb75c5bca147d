// The host: does the part of Unity that loads the game's scenes and delivers clicks and taps, on the
// stand-in engine's loop. Scenes are built here in code, with blank placeholders for art.
using System;
using System.Globalization;
using System.IO;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Builders for the game's scenes. Engine.load runs them with building set, so no Awake fires until
/// a builder returns. Each builder can therefore create objects and fill the scripts' public fields
/// in any order, and the scripts see every field filled when they wake.
/// </summary>
public static class Scenes {
	/// <summary>
	/// Save name for the editor scene, set by Main from its second argument before any scene loads;
	/// only gameplay(true) passes it on, to MapUtils.
	/// </summary>
	public static string levelToSaveName;

	/// <summary>
	/// Keys are the names that Engine.load and Application.LoadLevel take; "gameplay" and "editor"
	/// share one builder and differ only in its flag.
	/// </summary>
	public static void register() {
		Engine.scenes["menu"] = menu;
		Engine.scenes["gameplay"] = () => gameplay(false);
		Engine.scenes["editor"] = () => gameplay(true);
	}

	/// <summary>
	/// Creates an object with component T, placed under parent's object when parent is not null;
	/// the given component is used only for its transform.
	/// </summary>
	static T make<T>(string name, Component parent) where T : Component {
		GameObject o = new GameObject(name);
		if(parent != null) o.transform.SetParent(parent.transform);
		return o.AddComponent<T>();
	}

	static void menu() {
		EntryManager entry = make<EntryManager>("Entry", null);
		entry.fx = entry.gameObject.AddComponent<AudioSource>();
		entry.music = entry.gameObject.AddComponent<AudioSource>();
		// Thirteen slots with slot 0 left null, so level i sits at levels[i], read from
		// levels/1.json to levels/12.json beside the executable on each menu load; a missing file
		// throws and the menu is not built.
		entry.levels = new string[13];
		for(int i = 1; i < 13; i++) {
			entry.levels[i] = File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "levels", i + ".json"));
		}
		entry.loadingPanel = make<Image>("loadingPanel", null);
		entry.progressionBar = make<Image>("progressionBar", entry.loadingPanel);
		// Zero width in x, so the bar starts empty.
		entry.progressionBar.transform.localScale = new Vector3(0, 1, 1);
		entry.mainMenuPanel = make<Image>("mainMenuPanel", null);
		entry.creditsPanel = make<Image>("creditsPanel", null);
		// Inactive until shown, so the buttons wake with the scores saved by then.
		entry.levelSelector = make<Image>("levelSelector", null);
		entry.levelSelector.gameObject.SetActive(false);
		for(int i = 1; i < 13; i++) {
			// Twelve children level1 to level12 of the selector, each with a Button and a
			// LevelSelectButton whose id is the number as text, "7" for the seventh, and whose
			// score text and three star images are its own children.
			GameObject button = new GameObject("level" + i);
			button.transform.SetParent(entry.levelSelector.transform);
			button.AddComponent<Button>();
			LevelSelectButton select = button.AddComponent<LevelSelectButton>();
			select.id = i.ToString();
			select.score = make<Text>("score", select);
			select.star1 = make<Image>("star1", select).gameObject;
			select.star2 = make<Image>("star2", select).gameObject;
			select.star3 = make<Image>("star3", select).gameObject;
		}
		// The win screen holds three empty stars, three filled ones, the score text and the next
		// button as children; the lose screen is a bare image.
		entry.winScreen = make<Image>("winScreen", null);
		entry.star1empty = make<Image>("star1empty", entry.winScreen);
		entry.star2empty = make<Image>("star2empty", entry.winScreen);
		entry.star3empty = make<Image>("star3empty", entry.winScreen);
		entry.star1 = make<Image>("star1", entry.winScreen);
		entry.star2 = make<Image>("star2", entry.winScreen);
		entry.star3 = make<Image>("star3", entry.winScreen);
		entry.scoreText = make<Text>("scoreText", entry.winScreen);
		entry.nextButton = make<Button>("nextButton", entry.winScreen).gameObject;
		entry.loseScreen = make<Image>("loseScreen", null);
	}

	/// <summary>
	/// Builds the play scene, or the level editor when editor is true: camera, map with its slider
	/// and four parallax layers, MapUtils with its obstacle prefabs, the player, a background
	/// button and the glasses.
	/// </summary>
	static void gameplay(bool editor) {
		Camera camera = make<Camera>("Camera", null);
		camera.isOrthoGraphic = true;
		camera.gameObject.AddComponent<CameraController>();
		MapController map = make<MapController>("Map", null);
		map.isEditor = editor;
		map.progression = make<Slider>("progression", null);
		// Layer n gets factor n/4: for a map move of 2, layer1 shifts 0.5 and layer4 the full 2.
		map.scroll1 = layer(1, 0.25f);
		map.scroll2 = layer(2, 0.5f);
		map.scroll3 = layer(3, 0.75f);
		map.scroll4 = layer(4, 1);
		MapUtils utils = make<MapUtils>("MapUtils", null);
		// Only the editor gets a parent for placed obstacles and the name to save the level under.
		if(editor) {
			utils.obstacles = map.gameObject;
			utils.levelToSaveName = levelToSaveName;
		}
		// Inactive, so the prefabs neither update nor touch anything.
		Transform prefabs = new GameObject("prefabs").transform;
		prefabs.gameObject.SetActive(false);
		// Each prefab is an Obstacle with a 1×1 box collider under the inactive holder;
		// Instantiate makes root copies, and those are active.
		utils.fan1 = prefab("fan1", prefabs);
		utils.fan2 = prefab("fan2", prefabs);
		utils.fan3 = prefab("fan3", prefabs);
		utils.pipe1u = prefab("pipe1u", prefabs);
		utils.pipe1d = prefab("pipe1d", prefabs);
		utils.pipe2u = prefab("pipe2u", prefabs);
		utils.pipe2d = prefab("pipe2d", prefabs);
		utils.bolt = prefab("bolt", prefabs);
		utils.pickup = prefab("pickup", prefabs);
		utils.pickup.AddComponent<Pickup>();
		utils.pickup.AddComponent<RotateHorizontal>();
		utils.powerup = prefab("powerup", prefabs);
		utils.levelend = prefab("levelend", prefabs);
		utils.levelend.AddComponent<LevelEnd>();
		// Width 1 and height the full view, 2 × 5 = 10 with the camera's default orthographicSize,
		// so the player meets the level end at any height.
		utils.levelend.GetComponent<BoxCollider2D>().size = new Vector2(1, 2 * camera.orthographicSize);
		PlayerController player = make<PlayerController>("Player", null);
		// Set before Awake runs, so PlayerController takes y 2 as its ground.
		player.transform.position = new Vector3(3, 2, 0);
		// Gives the player the box that Engine's overlap test needs before it delivers
		// OnTriggerEnter2D.
		player.gameObject.AddComponent<BoxCollider2D>();
		make<BgButton>("Background", null);
		DropGlasses glasses = make<DropGlasses>("DropGlasses", null);
		glasses.gameObject.AddComponent<Animator>();
		// Starts 7 above the player, at y 9, with a speed of 2 on y.
		glasses.transform.position = new Vector3(3, 9, 0);
		glasses.speed = new Vector3(0, 2, 0);
	}

	static ScrollParallax layer(int number, float factor) {
		ScrollParallax layer = make<ScrollParallax>("layer" + number, null);
		layer.factor = factor;
		return layer;
	}

	static GameObject prefab(string name, Transform holder) {
		Obstacle obstacle = make<Obstacle>(name, holder);
		obstacle.gameObject.AddComponent<BoxCollider2D>();
		return obstacle.gameObject;
	}
}

public static class Program {
	/// <summary>
	/// Opens the scene named by the first argument, then runs the commands on standard input.
	/// </summary>
	public static void Main(string[] args) {
		Scenes.register();
		Scenes.levelToSaveName = args.Length > 1 ? args[1] : null;
		Engine.load(args.Length > 0 ? args[0] : "menu");
		string line;
		while((line = Console.ReadLine()) != null) {
			// At most three words, so the argument keeps its spaces: "Map load level one" gives
			// Map, load and "level one". A blank line gives one empty word.
			string[] words = line.Trim().Split(' ', 3);
			if(words[0] == "wait" && words.Length > 1) {
				// Runs round(seconds × 30) frames, so "wait 2" runs 60; the number is read in the
				// invariant culture, so "0.5" works in any locale.
				Engine.run(float.Parse(words[1], CultureInfo.InvariantCulture));
			}
			else if(words[0] == "show") {
				// Roots only, since show walks each root's children itself.
				foreach(GameObject o in Engine.objects.ToArray()) {
					if(o.transform.parent == null) show(o, "");
				}
			}
			else if(words.Length > 1 && GameObject.Find(words[0]) != null) {
				try {
					GameObject.Find(words[0]).SendMessage(words[1], words.Length > 2 ? words[2] : null);
				}
				catch(MissingMethodException e) {
					Console.WriteLine(e.Message);
				}
			}
			else if(words[0] != "") {
				Console.WriteLine("no object or command: " + line);
			}
		}
	}

	/// <summary>
	/// Prints an active object and then its children, two spaces deeper: name, world position, any
	/// turn about y or z, and each Text, Slider, Image and AudioSource. An inactive object hides
	/// its whole subtree.
	/// </summary>
	static void show(GameObject o, string indent) {
		if(!o.activeSelf) return;
		string line = indent + o.name + " " + o.transform.position;
		// A turn about x alone is not printed.
		if(o.transform.eulerAngles.y != 0 || o.transform.eulerAngles.z != 0) line += " turned " + o.transform.eulerAngles;
		foreach(Text text in o.GetComponents<Text>()) line += " text \"" + text.text + "\"";
		foreach(Slider slider in o.GetComponents<Slider>()) line += " value " + slider.value.ToString("0.##", CultureInfo.InvariantCulture);
		foreach(Image image in o.GetComponents<Image>()) line += (image.enabled ? " image" : " image off") + " scale " + o.transform.localScale;
		foreach(AudioSource audio in o.GetComponents<AudioSource>()) line += " volume " + audio.volume + (audio.isPlaying ? " playing" : "");
		Console.WriteLine(line);
		foreach(Transform child in o.transform) show(child.gameObject, indent + "  ");
	}
}
