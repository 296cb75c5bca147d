/*
 * Places an orthographic camera so world point (0,0) is at the bottom-left of the view, and shakes
 * it around that spot. shake sets a strength and a duration, and Update uses up the duration frame
 * by frame.
 */
using UnityEngine;

public class CameraController : MonoBehaviour {
	public static CameraController instance;
	Camera self;
	Vector3 originalPosition;
	float shakeFactor = 0.0f;
	float shakeDuration = 0.0f;
	void Awake() {
		instance = this;
		self = gameObject.GetComponent<Camera>();
		if(self && self.isOrthoGraphic) {
			// pixelWidth and pixelHeight are ints, so they are divided as floats: 1920/1080 gives 1.78.
			originalPosition = new Vector3( (float) self.pixelWidth / self.pixelHeight * self.orthographicSize , self.orthographicSize , -100);
			transform.position = originalPosition;
		}
	}
	public void shake(float factor , float duration) {
		shakeFactor = factor;
		shakeDuration = duration;
	}
	// Update is called once per frame
	void Update () {
		if(shakeFactor > 0) {
			// Each axis offset is uniform in [-shakeFactor, shakeFactor], scaled by frame time, so
			// factor 3 at 30 fps moves at most 0.1 units.
			Vector3 offset = new Vector3(Random.value * shakeFactor * 2.0f - shakeFactor , Random.value * shakeFactor * 2.0f - shakeFactor , 0.0f) * Time.deltaTime;
			transform.position = originalPosition + offset;
			// When the time runs out both values reset, and the camera snaps home.
			if((shakeDuration -= Time.deltaTime) < 0.0f) {
				shakeDuration = shakeFactor = 0.0f;
				transform.position = originalPosition;
			}
		}
	}
}
