/*
 * Counts missile launches per faction in a dictionary. A faction that has never launched reads 0,
 * because TryGetValue leaves count at its default, so that faction's first launch stores 1.
 */
using System.Collections.Generic;

/// <summary>
/// Combat counts toward achievements, per faction.
/// </summary>
public class CombatAchievementStatus {
	private Dictionary<Faction, int> _launchedMissiles = new Dictionary<Faction, int>();

	public void RecordMissileLaunch(Faction eFaction) {
		_launchedMissiles[eFaction] = GetLaunchedMissileCount(eFaction) + 1;
	}

	public int GetLaunchedMissileCount(Faction eFaction) {
		int count;
		_launchedMissiles.TryGetValue(eFaction, out count);
		return count;
	}
}
