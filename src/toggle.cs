#pragma warning disable CS8981 // the name the battle scripts use
using UnityEngine;

/// <summary>
/// Sits on a plane's parent and shows the plane's explosion.
/// </summary>
public class toggle : MonoBehaviour {
	public GameObject explosion;

	public void startExplosion() {
		explosion.SetActive(true);
	}
}
