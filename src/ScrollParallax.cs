using UnityEngine;

/// <summary>
/// A background layer: moves left by its share of the map's move, and back by its width once it has
/// moved that far, so the layer repeats.
/// </summary>
public class ScrollParallax : MonoBehaviour {
	public float factor = 1;
	public float width = 20;
	private float shifted = 0.0f;

	public void update(float move) {
		Vector3 position = transform.position;
		position.x -= move * factor;
		shifted += move * factor;
		if(shifted >= width) {
			shifted -= width;
			position.x += width;
		}
		transform.position = position;
	}
}
