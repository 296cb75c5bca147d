using UnityEngine;

public class PlayerController : MonoBehaviour {
	public static PlayerController instance;
	/// <summary>
	/// The glasses, as MapUtils.StartingPlayerColor: 3 is green.
	/// </summary>
	public int color;
	public float jumpSpeed = 8;
	public float gravity = 20;
	private float verticalSpeed = 0.0f;
	private float groundY;

	void Awake () {
		instance = this;
		groundY = transform.position.y;
	}

	public void jump() {
		verticalSpeed = jumpSpeed;
	}

	// Gravity pulls the player down, never below the height it started at.
	void Update () {
		verticalSpeed -= gravity * Time.deltaTime;
		Vector3 position = transform.position;
		position.y += verticalSpeed * Time.deltaTime;
		if(position.y <= groundY) {
			position.y = groundY;
			verticalSpeed = 0;
		}
		transform.position = position;
	}

	public void shootLazor(Pickup pickup) {
		pickup.moveTo(transform);
	}

	/// <summary>
	/// The tag that MapUtils gave the obstacle decides: pickups score, the level end wins, a powerup
	/// does nothing, anything else loses.
	/// </summary>
	void OnTriggerEnter2D(Collider2D other) {
		switch(other.gameObject.tag) {
			case "pickup":
				Scorer.currentScore += other.gameObject.GetComponent<Pickup>().points;
				Scorer.collectedPickups ++;
				other.gameObject.SetActive(false);
			break;
			case "powerup":
			break;
			case "levelend":
				Scorer.earnedStars = Scorer.numPickups == 0 ? 3 : 3 * Scorer.collectedPickups / Scorer.numPickups;
				EntryManager.lastMapState = EntryManager.LastMapState.Won;
				Application.LoadLevel("menu");
			break;
			default:
				EntryManager.lastMapState = EntryManager.LastMapState.Lost;
				Application.LoadLevel("menu");
			break;
		}
	}
}
