/*
 * Describes one owned rocket and derives its combat stats from shared game data. Each Total method
 * takes the archetype's base value from RocketArchetypes and multiplies it by an entry in
 * missileUpgrades, chosen by this instance's rounded upgrade level. It then adds a plane skin
 * boost and, when asked, the active session buff. Power combines all the totals into one rounded
 * score. Every one of these reads goes through GlobalAppData.GlobalAppDataInstance, so its game
 * data must be loaded before any stat is computed.
 */
using UnityEngine;

public class RocketInstanceData : BaseData
{
	/// <summary>
	/// Neither constructor sets this, so it stays null after a copy.
	/// </summary>
	public float[] UpgradeLevels;

	public RocketInstanceData () { }

	/// <summary>
	/// Copies each listed property from baseData, including the inherited uniqueID. UpgradeLevels
	/// is not copied.
	/// </summary>
	public RocketInstanceData(RocketInstanceData baseData) {
		uniqueID = baseData.uniqueID;
		instanceName = baseData.instanceName;
		archetypeID = baseData.archetypeID;
		upgCounter = baseData.upgCounter;
		upgDamage = baseData.upgDamage;
		upgLockOn = baseData.upgLockOn;
		upgCooldown = baseData.upgCooldown;
		upgAbility = baseData.upgAbility;
		tierLevel = baseData.tierLevel;
		maxUpgrades = baseData.maxUpgrades;
		levelLock = baseData.levelLock;
		abilityID = baseData.abilityID;
		cost = baseData.cost;
		quality = baseData.quality;
	}

	public string instanceName { get; set; }
	public string archetypeID { get; set; }

	public float upgCounter { get; set; }
	public float upgDamage { get; set; }
	public float upgLockOn { get; set; }
	public float upgCooldown { get; set; }
	public int upgAbility { get; set; }

	public int tierLevel { get; set; }
	public int maxUpgrades { get; set; }
	public int levelLock { get; set; }

	public string abilityID { get; set; }
	public int cost { get; set; }
	public string quality { get; set; }

	/// <summary>
	/// Range ignores upgrades, skin boosts and buffs. It is the archetype's upgRange, raised to at
	/// least 1.
	/// </summary>
	public float TotalRange()
	{
		float archetypeRange = GlobalAppData.GlobalAppDataInstance.gameDataHandler.RocketArchetypes[this.archetypeID].upgRange;
		if (archetypeRange < 1.0f) archetypeRange = 1.0f;

		return archetypeRange;
	}

	/// <summary>
	/// Counter stat: the archetype's upgCounter times the increase value of the index-0 upgrade
	/// entry at position round(upgCounter). The skin boost and the session buff are each a fraction
	/// of that same total, so they add together rather than compound. Example: base 10 with
	/// increase[2] = 1.5 and upgCounter 2.4 gives a total of 15; a skin boost of 0.1 adds 1.5 and a
	/// 0.2 buff on upgCounter adds 3, for 19.5.
	/// </summary>
	public float TotalCounter(PlaneInstanceData planeInstance, bool bAffectedByBuffs) {
		// work out the top of the ratio
		UpgradeData data = new UpgradeData();
		// Unlike the other Total methods, this returns 1 when the global data or its handler is
		// absent.
		if (GlobalAppData.GlobalAppDataInstance == null)
			return 1.0f;
		if (GlobalAppData.GlobalAppDataInstance.gameDataHandler == null)
			return 1.0f;
		// The first entry with index 0 wins; if none matches, the newly constructed UpgradeData is
		// used.
		foreach (UpgradeData u in GlobalAppData.GlobalAppDataInstance.gameDataHandler.missileUpgrades)
		{
			if (u.index == 0)
			{
				data = u;
				break;
			}
		}
		float archetypeCounterChance = GlobalAppData.GlobalAppDataInstance.gameDataHandler.RocketArchetypes[this.archetypeID].upgCounter;
		// Mathf.RoundToInt rounds halves to even, so a level of 2.5 reads increase[2]. The rounded
		// level must be a valid index into increase.
		float levelMul = data.increase[Mathf.RoundToInt(upgCounter)];
		float boostMul = 0.0f;
		if (planeInstance != null) {
			boostMul = planeInstance.GetBoostBySkin("missileCounterBoost");
		}
		float total = archetypeCounterChance * levelMul;
		float boost = total * boostMul;

		if (bAffectedByBuffs == false)
			return total + boost;

		float buffValue = 0.0f;
		SessionBuffData sessionBuff = GlobalAppData.GlobalAppDataInstance.activeSessionBuff;
		if (sessionBuff != null) {
			// stats is a colon-separated list of stat names. The buff applies only on an exact,
			// case-sensitive match and adds total times amount.
			string[] stats = sessionBuff.stats.Split (':');
			foreach (string stat in stats) {
				if (string.Compare (stat, "upgCounter") == 0) {
					buffValue = total * sessionBuff.amount;
					break;
				}
			}
		}
		return total + buffValue + boost;
	}
	/// <summary>
	/// Same formula as TotalCounter, using upgrade index 1, the missileDamageBoost skin key and the
	/// upgDamage buff name.
	/// </summary>
	public float TotalDamage(PlaneInstanceData planeInstance, bool bAffectedByBuffs) {
		UpgradeData data = new UpgradeData();
		foreach (UpgradeData u in GlobalAppData.GlobalAppDataInstance.gameDataHandler.missileUpgrades)
		{
			if (u.index == 1)
			{
				data = u;
				break;
			}
		}
		float archetypeDamage = GlobalAppData.GlobalAppDataInstance.gameDataHandler.RocketArchetypes[this.archetypeID].upgDamage;
		float levelMul = data.increase[Mathf.RoundToInt(upgDamage)];
		
		float boostMul = 0.0f;
		if (planeInstance != null) {
			boostMul = planeInstance.GetBoostBySkin("missileDamageBoost");
		}
		float total = archetypeDamage * levelMul;
		float boost = total * boostMul;
		
		if (bAffectedByBuffs == false)
			return total + boost;
		
		float buffValue = 0.0f;
		SessionBuffData sessionBuff = GlobalAppData.GlobalAppDataInstance.activeSessionBuff;
		if (sessionBuff != null) {
			string[] stats = sessionBuff.stats.Split (':');
			foreach (string stat in stats) {
				if (string.Compare (stat, "upgDamage") == 0) {
					buffValue = total * sessionBuff.amount;
					break;
				}
			}
		}
		return total + buffValue + boost;

	}
	/// <summary>
	/// Same formula using index 2, missileLockBoost and the upgLockOn buff name. The search loop
	/// has no break, so the last entry with index 2 is used.
	/// </summary>
	public float TotalLockon(PlaneInstanceData planeInstance, bool bAffectedByBuffs) {
		UpgradeData data = new UpgradeData();
		foreach (UpgradeData u in GlobalAppData.GlobalAppDataInstance.gameDataHandler.missileUpgrades)
		{
			if (u.index == 2)
			{
				data = u;
			}
		}
		float archetypeLockon = GlobalAppData.GlobalAppDataInstance.gameDataHandler.RocketArchetypes[this.archetypeID].upgLockon;
		float levelMul = data.increase[Mathf.RoundToInt(upgLockOn)];
		
		float boostMul = 0.0f;
		if (planeInstance != null) {
			boostMul = planeInstance.GetBoostBySkin("missileLockBoost");
		}
		float total = archetypeLockon * levelMul;
		float boost = total * boostMul;
		
		if (bAffectedByBuffs == false)
			return total + boost;
		
		float buffValue = 0.0f;
		SessionBuffData sessionBuff = GlobalAppData.GlobalAppDataInstance.activeSessionBuff;
		if (sessionBuff != null) {
			string[] stats = sessionBuff.stats.Split (':');
			foreach (string stat in stats) {
				if (string.Compare (stat, "upgLockOn") == 0) {
					buffValue = total * sessionBuff.amount;
					break;
				}
			}
		}
		return total + buffValue + boost;
	}
	/// <summary>
	/// Same formula using index 3, missileCooldownBoost and the upgCooldown buff; the last entry
	/// with index 3 is used.
	/// </summary>
	public float TotalCooldown(PlaneInstanceData planeInstance, bool bAffectedByBuffs) {
		UpgradeData data = new UpgradeData();
		foreach (UpgradeData u in GlobalAppData.GlobalAppDataInstance.gameDataHandler.missileUpgrades)
		{
			if (u.index == 3)
			{
				data = u;
			}
		}
		float archetypeCooldown = GlobalAppData.GlobalAppDataInstance.gameDataHandler.RocketArchetypes[this.archetypeID].upgCooldown;
		float levelMul = data.increase[Mathf.RoundToInt(upgCooldown)];
		
		float boostMul = 0.0f;
		if (planeInstance != null) {
			boostMul = planeInstance.GetBoostBySkin("missileCooldownBoost");
		}
		float total = archetypeCooldown * levelMul;
		float boost = total * boostMul;
		
		if (bAffectedByBuffs == false)
			return total + boost;
		
		float buffValue = 0.0f;
		SessionBuffData sessionBuff = GlobalAppData.GlobalAppDataInstance.activeSessionBuff;
		if (sessionBuff != null) {
			string[] stats = sessionBuff.stats.Split (':');
			foreach (string stat in stats) {
				if (string.Compare (stat, "upgCooldown") == 0) {
					buffValue = total * sessionBuff.amount;
					break;
				}
			}
		}
		return total + buffValue + boost;
	}
	/// <summary>
	/// Same formula using index 4, missileAbilityBoost and the upgAbility buff. upgAbility is an
	/// int, so rounding leaves it unchanged, and the last entry with index 4 is used.
	/// </summary>
	public float TotalAbility(PlaneInstanceData planeInstance, bool bAffectedByBuffs) {
		UpgradeData data = new UpgradeData();
		foreach (UpgradeData u in GlobalAppData.GlobalAppDataInstance.gameDataHandler.missileUpgrades)
		{
			if (u.index == 4)
			{
				data = u;
			}
		}
		float archetypeAbility = GlobalAppData.GlobalAppDataInstance.gameDataHandler.RocketArchetypes[this.archetypeID].upgAbility;
		float levelMul = data.increase[Mathf.RoundToInt (upgAbility)];
		float boostMul = 0.0f;
		if (planeInstance != null) {
			boostMul = planeInstance.GetBoostBySkin("missileAbilityBoost");
		}
		float total = archetypeAbility * levelMul;
		float boost = total * boostMul;
		
		if (bAffectedByBuffs == false)
			return total + boost;
		
		float buffValue = 0.0f;
		SessionBuffData sessionBuff = GlobalAppData.GlobalAppDataInstance.activeSessionBuff;
		if (sessionBuff != null) {
			string[] stats = sessionBuff.stats.Split (':');
			foreach (string stat in stats) {
				if (string.Compare (stat, "upgAbility") == 0) {
					buffValue = total * sessionBuff.amount;
					break;
				}
			}
		}
		return total + buffValue + boost;
	}
	
	/// <summary>
	/// Computes sqrt(sqrt(range − 100) × counter × damage × lockon × cooldown × ability / 400000)
	/// and rounds it. Session buffs count only when bUseSessionBuffs is true, while skin boosts
	/// apply whenever a plane is passed. Example: a range of 200 gives 10; if the other five totals
	/// multiply to 4,000,000, power is sqrt(100) = 10.
	/// </summary>
	public int Power(PlaneInstanceData planeInstance, bool bUseSessionBuffs = false) {
		float power = Mathf.Sqrt(this.TotalRange() - 100f) * this.TotalCounter(planeInstance, bUseSessionBuffs) * this.TotalDamage(planeInstance, bUseSessionBuffs) * this.TotalLockon(planeInstance, bUseSessionBuffs) * this.TotalCooldown(planeInstance, bUseSessionBuffs) * this.TotalAbility(planeInstance, bUseSessionBuffs) / 400000;
		
		power = Mathf.Sqrt(power);
			
		return Mathf.RoundToInt(power);
	}
	
	
	
}
