using UnityEngine;

/// <summary>
/// The outer ring of the enemy missile tracker.
/// </summary>
public class HUDEnemyTrackerOuterHandler : MonoBehaviour {
}
