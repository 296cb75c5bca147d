/*
 * Drives the menu scene. A loading sequence fills a progress bar while it reads saved settings,
 * writes bundled level files and fetches maps, and then one panel at a time is shown: main menu,
 * credits, level selector, or win and lose screens. Awake picks the screen from the static
 * lastMapState, and after a win it first stores any better score or star count. Loading is a chain
 * of timed Invoke calls, from loadPersistentData to loadLevels to loadUserId, each raising
 * progression. Update moves the bar toward progression and opens the main menu once the bar is
 * nearly full.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;
using Parse;
using SimpleJSON;
using System.IO;

public class EntryManager : MonoBehaviour {
	public enum Action { OpenCredits , OpenMainMenu , OpenLevelSelect , Replay , PlayNext }
	public Image progressionBar;
	public Image loadingPanel;
	public Image mainMenuPanel;
	public Image creditsPanel;
	public Image levelSelector;
	public Image winScreen;
	public Image loseScreen;
	public Image star1empty;
	public Image star2empty;
	public Image star3empty;
	public Image star1;
	public Image star2;
	public Image star3;
	public Text scoreText;
	public AudioSource fx;
	public AudioSource music;
	public GameObject nextButton;
	public static EntryManager instance;
	private State state = State.Loading;
	public enum LastMapState { Won, Lost, NotPlayed, Replay, PlayNext, showlevelSelect}
	/// <summary>
	/// Each LevelSelectButton adds itself here in its Awake. updateLevelButtons indexes keys "1" to
	/// "12" directly, so a missing id throws.
	/// </summary>
	public static Dictionary<string, LevelSelectButton> levelSelectButtons = new Dictionary<string, LevelSelectButton>();
	/// <summary>
	/// Static, so the outcome set by the gameplay scene is still here when this scene wakes again;
	/// NotPlayed opens the loading screen.
	/// </summary>
	public static LastMapState lastMapState = LastMapState.NotPlayed;
	/// <summary>
	/// Target fill of the loading bar, from 0 to 1; Update eases the bar toward it.
	/// </summary>
	private float progression = 0.0f;
	/// <summary>
	/// An instance field, false on every new instance, so initializeoffline runs on each Awake; its
	/// own file check limits the writes.
	/// </summary>
	private bool initialized = false;
	enum State { Loading , MainMenu , Credits , LevelSelector , WinMenu , LoseMenu }
	/// <summary>
	/// Read at indexes 1 to 12, so at least 13 entries are needed, and entry 0 is never written.
	/// </summary>
	public string[] levels;

	void Awake () {
		Application.targetFrameRate = 30;
		instance = this;

		if(!initialized) {
			initializeoffline();
		}
	
		Time.timeScale = 1;
		// A missing setting keeps full volume.
		float value = 1;
		music.volume = float.TryParse(PersistentData.getValue("music") , out value) ? value : 1;
		fx.volume = float.TryParse(PersistentData.getValue("fx") , out value) ? value : 1;
		switch(lastMapState)
		{
			case LastMapState.showlevelSelect:
				showLevelSelector();
			break;
			case LastMapState.NotPlayed:
				showLoading();
			break;
			case LastMapState.Lost:
				showLoseMenu();
				break;
			case LastMapState.Won:
				// Score and stars are each kept only if better, so the saved best score and best
				// stars may come from different runs.
				if(PersistentData.getLevelScore(Scorer.levelName) < Scorer.currentScore) {
					PersistentData.setLevelScore(Scorer.levelName, Scorer.currentScore);
				}
				if(PersistentData.getLevelStars(Scorer.levelName) < Scorer.earnedStars) {
					PersistentData.setLevelStars(Scorer.levelName, Scorer.earnedStars);
				}
				showWinMenu();
				break;
			case LastMapState.Replay:
				PlayLevel(Scorer.levelName);
				break;
			case LastMapState.PlayNext:
				if(Scorer.levelName == "12") {
					Scorer.levelName = "1";
				}
				PlayLevel(Scorer.levelName);
				break;
			
		}
	}

	/// <summary>
	/// Setting progression to zero makes the next Update start the loading chain.
	/// </summary>
	public void showLoading() {
		progression = 0;
		state = State.Loading;
		levelSelector.gameObject.SetActive(false);
		creditsPanel.gameObject.SetActive(false);
		loadingPanel.gameObject.SetActive(true);
		mainMenuPanel.gameObject.SetActive(false);
		winScreen.gameObject.SetActive(false);
		loseScreen.gameObject.SetActive(false);
	}

	public void showMainMenu() {
		levelSelector.gameObject.SetActive(false);
		creditsPanel.gameObject.SetActive(false);
		loadingPanel.gameObject.SetActive(false);
		mainMenuPanel.gameObject.SetActive(true);
		winScreen.gameObject.SetActive(false);
		loseScreen.gameObject.SetActive(false);
		state = State.MainMenu;
	}

	/// <summary>
	/// Counts the shown score up toward Scorer.currentScore, once per repeat started in
	/// showWinMenu. The step is currentScore / 100 + 1 in integer math: for 2500 it is 26, and the
	/// 97th call passes 2500, clamps to it and cancels the repeat.
	/// </summary>
	public void increaseScore() {
		int x = 0;
		int.TryParse(scoreText.text , out x);
		x += Scorer.currentScore / 100 + 1;
		if(x >= Scorer.currentScore) {
			x = Scorer.currentScore;
			CancelInvoke("increaseScore");
		}
		scoreText.text =  x.ToString() ;
	}
	public void showWinMenu() {
		levelSelector.gameObject.SetActive(false);
		creditsPanel.gameObject.SetActive(false);
		loadingPanel.gameObject.SetActive(false);
		mainMenuPanel.gameObject.SetActive(false);
		winScreen.gameObject.SetActive(true);
		loseScreen.gameObject.SetActive(false);
		state = State.WinMenu;
		// Uses the saved best for the level, which Awake has already raised from this run.
		int stars = PersistentData.getLevelStars(Scorer.levelName);
		star1empty.enabled = stars < 1;
		star2empty.enabled = stars < 2;
		star3empty.enabled = stars < 3;
		star1.gameObject.SetActive(stars > 0);
		star2.gameObject.SetActive(stars > 1);
		star3.gameObject.SetActive(stars > 2);

		JSONNode param = new JSONClass();
		param["level"] = Scorer.levelName;
		param["stars"].AsInt = stars;
		param["leftPickups"].AsInt = Scorer.numPickups - Scorer.collectedPickups;

		EventDispatcher.dispatchEvent(new ParseEvent("win" , param));
		nextButton.SetActive(Scorer.levelName != "12");
		// The count starts from whatever scoreText shows, and increaseScore stops it at the final
		// score.
		InvokeRepeating("increaseScore" , 0.001f , 0.001f);
	}

	public void showLoseMenu() {
		levelSelector.gameObject.SetActive(false);
		creditsPanel.gameObject.SetActive(false);
		loadingPanel.gameObject.SetActive(false);
		mainMenuPanel.gameObject.SetActive(false);
		winScreen.gameObject.SetActive(false);
		loseScreen.gameObject.SetActive(true);
		state = State.LoseMenu;
	}

	public void showCredits() {
		levelSelector.gameObject.SetActive(false);
		creditsPanel.gameObject.SetActive(true);
		loadingPanel.gameObject.SetActive(false);
		mainMenuPanel.gameObject.SetActive(false);
		winScreen.gameObject.SetActive(false);
		loseScreen.gameObject.SetActive(false);
		state = State.Credits;
		
		JSONNode param = new JSONClass();
		EventDispatcher.dispatchEvent(new ParseEvent("credits" , param));
	}
	
	public void showLevelSelector() {
		levelSelector.gameObject.SetActive(true);
		creditsPanel.gameObject.SetActive(false);
		loadingPanel.gameObject.SetActive(false);
		mainMenuPanel.gameObject.SetActive(false);
		winScreen.gameObject.SetActive(false);
		loseScreen.gameObject.SetActive(false);
		state = State.LevelSelector;
		updateLevelButtons();
	}

	/// <summary>
	/// First timed loading step: initializes PersistentData and reapplies the saved volumes.
	/// </summary>
	private void loadPersistentData() {
		PersistentData.Initialize();

		
		float value = 1;
		fx.volume = float.TryParse(PersistentData.getValue("fx") , out value) ? value : 1;
		music.volume = float.TryParse(PersistentData.getValue("music") , out value) ? value : 1;
		progression = 0.2f;
		Invoke("loadLevels" , 0.1f);
	}
	private void loadLevels() {
		progression = 0.3f;
		Invoke("loadUserId" , 0.1f);
	}

	private void loadUserId() {
		// After 4 s, RequestTimedOut fills the bar if loading has not, so the menu still opens
		// when the network never answers.
		Invoke("RequestTimedOut", 4);
		var dimensions = new Dictionary<string, string> {
			{ "UserId", GameConfig.getUserId() }
		};
		ParseAnalytics.TrackEventAsync("Login" , dimensions);
		progression = 0.4f;

		// GameConfig.Initialize reads the twelve level files before any download can replace an
		// entry.
		Networking.initialize(this);
		GameConfig.Initialize();
		Networking.hasInternet((bool hasInternet) => {
			Debug.Log("Is Connected: " + hasInternet);
			if(hasInternet) {
				EventDispatcher.dispatchEvent(new ParseEvent("login" , new JSONClass()));
				// Only the callback for map 12 completes the bar, whether or not it finishes last
				// and even when it answers null after a failure.
				for(int i = 1; i < 13; i++) {
					// Copied per pass so each callback captures its own number, not the shared
					// loop variable.
					int levelIndex = i;
					Networking.downloadMap(i.ToString() , (string level) => {
						Debug.Log(level);
						if(levelIndex > 11) {
							progression = 1;
						}
					});
				}
			}
			else {
				progression = 1;
			}
		});
	}

	private void RequestTimedOut () {
		if (progression < 0.95f) {
			progression = 1;
		}
	}

	private void updateLevelButtons() {
		for(int i = 1; i < 13; i++) {
			levelSelectButtons[i.ToString()].Initialize();
		}
	}

	void Update () {
		switch(state) {
		case State.Loading:
			if(progression < 0.1f) {
				// Below 0.1 means loading has not begun. Raising it to 0.1 at once keeps later
				// frames from scheduling the chain again.
				Invoke("loadPersistentData" , 0.1f);
				progression = 0.1f;
			}
			else if(progressionBar.rectTransform.localScale.x >= 0.95f) {
				GameConfig.saveLevels();
				showMainMenu();

			}
			// Closes 10·deltaTime of the remaining gap each frame, which is a third at 30 fps.
			progressionBar.rectTransform.localScale = Vector3.Lerp(progressionBar.rectTransform.localScale , new Vector3(progression , 1 , 1) , Time.deltaTime * 10);
			break;
		case State.MainMenu:
			break;
		case State.Credits:
			break;
		case State.LevelSelector:
			break;
		case State.LoseMenu:
			break;
		case State.WinMenu:
			break;
		}

	}
	public void ButtonPressed() {
		fx.Play();

	}

	/// <summary>
	/// Clears run state and loads the gameplay scene; Destroy removes only this component, not its
	/// GameObject.
	/// </summary>
	public void PlayLevel(string levelid) {
		Scorer.levelName = levelid;
		Scorer.Reset();
		Application.LoadLevel("gameplay");
		Destroy(this, 0);

	}

	public void ToggleMusic() {
		// A volume at or below 0.1 counts as off and turns on to 1, and anything louder turns off.
		// The value is saved as text for Awake to parse.
		float setTo = music.volume <= 0.1f ? 1 : 0;
		music.volume = setTo;
		PersistentData.setValue("music" , setTo.ToString());
	}

	public void ToggleFx() {
		float setTo = fx.volume <= 0.1f ? 1 : 0;
		fx.volume = setTo;
		PersistentData.setValue("fx" , fx.volume.ToString());
	}
	public void PerformAction(string action) {
		switch(action) {
			case "credits" :
				showCredits();
			break;
			case "selector" :
				showLevelSelector();
			break;
			case "mainmenu" :
				showMainMenu();
			break;
			// Level 12 has no next level, so the level selector opens instead.
			case "next" :
				if(Scorer.levelName == "12") {
					showLevelSelector();
					break;
				}
				// TryParse sets 0 when the name is not a number, so next becomes 1; "3" becomes
				// "4".
				int next = 1;
				int.TryParse(Scorer.levelName, out next);
				next++;
				Scorer.levelName = next.ToString();
				PlayLevel(Scorer.levelName);
			break;
			case "replay" :
				PlayLevel(Scorer.levelName);
			break;
		}
	}

	private void initializeoffline() {
		// Only 1.json is checked. When it exists nothing is written, so maps later saved by
		// saveLevels are kept.
		if(!File.Exists(Application.persistentDataPath + Path.DirectorySeparatorChar + "1.json")) {	
			for(int i = 1; i < 13; i ++) {
				File.WriteAllText( Application.persistentDataPath + Path.DirectorySeparatorChar + i + ".json" , levels[i] );
			}
		}
		initialized = true;
	}
}
