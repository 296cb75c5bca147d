/*
 * Registers the button under its id and shows it only for level 1 or when the level before has a
 * saved score above zero. Initialize shows the best score and up to three stars.
 */
using UnityEngine;
using UnityEngine.UI;

public class LevelSelectButton : MonoBehaviour {
	public Text score;
	public string id;
	public GameObject star1;
	public GameObject star2;
	public GameObject star3;
	private Button button;
	void Awake () {
		EntryManager.levelSelectButtons[id] = this;
		
		button = GetComponent<Button>();
		star1.SetActive(false);
		star2.SetActive(false);
		star3.SetActive(false);
		bool active = id == "1";
		if(!active) {
			int previousid = 1;
			// An id that is not a number becomes 0, so level "-1" is checked.
			int.TryParse(id , out previousid);
			previousid --;
			active = PersistentData.getLevelScore(previousid.ToString()) > 0;
		}

		gameObject.SetActive(active);
	}

	public void Initialize() {
		int stars = PersistentData.getLevelStars(id);
		score.text = PersistentData.getLevelScore(id).ToString();
		star1.SetActive(stars > 0);
		star2.SetActive(stars > 1);
		star3.SetActive(stars > 2);
	}
}
