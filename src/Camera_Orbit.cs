using UnityEngine;

/// <summary>
/// A camera orbiting its target; Reset brings it back behind the target.
/// </summary>
public class Camera_Orbit : MonoBehaviour {
	public float Yaw;
	public float Pitch;

	public void Reset() {
		Yaw = 0f;
		Pitch = 0f;
	}
}
