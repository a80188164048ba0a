using UnityEngine;

/// <summary>
/// A missile in flight. CounterMeasureEnergy counts down the target's lock-on time while it is
/// negative and is NaN once countered.
/// </summary>
public class Missile : MonoBehaviour {
	public float CounterMeasureEnergy;
	public Weapon_Manager_Missile.LockOnState LockState { get; private set; }
	public bool TrackerShown { get; private set; }

	public void ChangeLockState(Weapon_Manager_Missile.LockOnState eState) {
		LockState = eState;
	}

	public void ShowTracker(bool bShow) {
		TrackerShown = bShow;
	}
}
