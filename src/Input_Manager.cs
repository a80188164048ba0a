using UnityEngine;

/// <summary>
/// Screen input helpers for the battle.
/// </summary>
public class Input_Manager : MonoBehaviour {
	public static Input_Manager Instance { get; private set; }

	/// <summary>
	/// The reticule's radius as a fraction of the viewport.
	/// </summary>
	public float ReticuleRadius = 0.25f;

	void Awake() {
		Instance = this;
	}

	/// <summary>
	/// The target's viewport distance from the screen centre in reticule radii: 1 is on the edge.
	/// </summary>
	public float getScreenDistForTarget(Transform target) {
		Vector3 vScreen = Camera.main.WorldToViewportPoint(target.position);
		Vector2 offset = new Vector2(vScreen.x - 0.5f, vScreen.y - 0.5f);
		return Mathf.Sqrt(offset.x * offset.x + offset.y * offset.y) / ReticuleRadius;
	}
}
