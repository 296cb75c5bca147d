/*
 * Scrolls the map root left by speed each second, moves four parallax layers by the same step, and
 * shows progress on a slider. Outside editor mode it starts still and loads the current level 0.1
 * s after Awake.
 */
using UnityEngine;
using UnityEngine.UI;
using SimpleJSON;

public class MapController : MonoBehaviour {
	public static MapController instance;
	public ScrollParallax scroll1;
	public ScrollParallax scroll2;
	public ScrollParallax scroll3;
	public ScrollParallax scroll4;
	public float endpos = 1;
	public Slider progression;
	public bool isEditor;

	public float speed;

	public Transform _transform;
	// Awake is called before all Start methods
	void Awake () {
		instance = this;
		if(!isEditor) {
			speed = 0;
			Invoke("loadLevel" , 0.1f);
		}
		Time.timeScale = 1;
		_transform = transform;
	}
		
	public void loadLevel() 
	{
		// int.Parse throws if the level name is not a number.
		endpos = MapUtils.instance.loadMapFromString(GameConfig.getLevel(int.Parse(Scorer.levelName)));
		Debug.Log(endpos);

		JSONNode param = new JSONClass();
		param["level"] = Scorer.levelName;
		EventDispatcher.dispatchEvent(new ParseEvent("startLevel" , param));
	}

	// Update is called once per frame
	void Update () {
		float move = speed * Time.deltaTime;
		_transform.position = new Vector3(_transform.position.x - move , _transform.position.y , _transform.position.z);
		scroll1.update(move);
		// Progress is -x / endpos, so with endpos 200, x = -100 shows 0.5.
		progression.value = - _transform.position.x / endpos;
		scroll2.update(move);
		scroll3.update(move);
		scroll4.update(move);
	}
}
