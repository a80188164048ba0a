using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The plane's missile launcher, the missiles coming at the plane, and its counter measures.
/// </summary>
public class Weapon_Manager_Missile : Weapon_Manager {
	public enum LockOnState { Invalid, Locking, Locked, OutOfRange, OutOfMissiles }

	public LinkedList<Missile> IncomingMissiles = new LinkedList<Missile>();

	/// <summary>
	/// Counter measures left; -1 is an unlimited supply.
	/// </summary>
	public int CounterMeasures = -1;
	public float CounterMeasureCooldown = 1f;

	private float _fOverheatedUntil = float.NegativeInfinity;

	public bool IsCounterMeasureOverheated() {
		return Time.timeSinceLevelLoad < _fOverheatedUntil;
	}

	/// <summary>
	/// Deploys one counter measure, which only works once its success probability is set; null
	/// when none are left. The launcher then cools down.
	/// </summary>
	public CounterMeasure DeployIncapableCounterMeasures() {
		if (CounterMeasures == 0)
			return null;
		if (CounterMeasures > 0)
			CounterMeasures--;
		_fOverheatedUntil = Time.timeSinceLevelLoad + CounterMeasureCooldown;
		return new CounterMeasure();
	}
}
