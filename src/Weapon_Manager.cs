using UnityEngine;

/// <summary>
/// Base of a plane's weapons; the enabled one is the weapon in use.
/// </summary>
public class Weapon_Manager : MonoBehaviour {
	public Weapon_Manager getActiveWeapon() {
		foreach (Weapon_Manager weapon in gameObject.GetComponents<Weapon_Manager>()) {
			if (weapon.enabled)
				return weapon;
		}
		return null;
	}
}
