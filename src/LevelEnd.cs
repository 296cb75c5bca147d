/*
 * Keeps every 2D collider on this object off from Awake until it first becomes visible to a
 * camera.
 */
using UnityEngine;

public class LevelEnd : MonoBehaviour {
	public static LevelEnd instance;
	void Awake () {
		instance = this;
		foreach(Collider2D i in GetComponents<Collider2D>() ) {
			i.enabled = false;
		}
	}

	void OnBecameVisible () {
		foreach(Collider2D i in GetComponents<Collider2D>() ) {
			i.enabled = true;
		}
	}
}
