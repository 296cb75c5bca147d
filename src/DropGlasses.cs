/*
 * Moves the object by minus speed per second, switches it off once no camera renders it, and
 * passes a color number to its Animator.
 */
using UnityEngine;

public class DropGlasses : MonoBehaviour {
	public static DropGlasses instance;
	private Transform _transform;
	private Animator myAnimator;
	public Vector3 speed;

	void Awake () {
		_transform = transform;
		instance = this;
		myAnimator = GetComponent<Animator>();
	}
	// Update is called once per frame
	void Update () {
		_transform.position -= speed * Time.deltaTime;
	}
	void OnBecameInvisible() {
		gameObject.SetActive(false);
	}

	public void setColor(int color) {
		myAnimator.SetInteger("color" , color);
	}
}
