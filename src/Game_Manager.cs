using UnityEngine;

/// <summary>
/// Runs one battle: the enemy plane in play and the faction that was shot down.
/// </summary>
public class Game_Manager : MonoBehaviour {
	public static Game_Manager Instance { get; private set; }

	public string CurrentEnemyPlane;
	public Faction? ShotDownFaction { get; private set; }

	void Awake() {
		Instance = this;
		Damage_Manager_AI.onPlaneDeathDelegate = OnPlaneDeath;
	}

	private void OnPlaneDeath(Faction eFaction) {
		ShotDownFaction = eFaction;
	}
}
