using UnityEngine;

/// <summary>
/// The inner ring of the enemy missile tracker.
/// </summary>
public class HUDEnemyTrackerInnerHandler : MonoBehaviour {
}
