/*
 * Makes the shared player jump when an action begins on this object.
 */
using UnityEngine;

public class BgButton : MonoBehaviour {
	private void OnActionBegin() {
		PlayerController.instance.jump();
	}
}
