using UnityEngine;

public class Obstacle : MonoBehaviour {
	public static Obstacle instance;
	public float speed;
	public float verticalRotationSpeed;

	/// <summary>
	/// MapUtils reads instance right after Instantiate to fill in the level's values.
	/// </summary>
	void Awake () {
		instance = this;
	}

	// Moves left on top of the map's scroll and turns about z, both per second.
	void Update () {
		transform.position -= new Vector3(speed * Time.deltaTime , 0 , 0);
		transform.eulerAngles += new Vector3(0 , 0 , verticalRotationSpeed * Time.deltaTime);
	}
}
