using UnityEngine;

/// <summary>
/// A plane's active ability and how far its upgrades raise it.
/// </summary>
public class Abilities : MonoBehaviour {
	public AttackAbility PlaneAbility;
	public float UpgradeAbilityMultiplier = 1f;
}
