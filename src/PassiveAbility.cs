/// <summary>
/// A weapon's passive effect on the damage it deals; the defaults change nothing.
/// </summary>
public class PassiveAbility {
	public float ArmourDamageFactor = 1f;
	public float ArmourDamageToBaseDamageFactor = 1f;
	public float CriticalChance = 0f;
	public float CriticalDamageMultiplier = 1f;

	public float GetArmourDamageFactor() {
		return ArmourDamageFactor;
	}

	public float GetArmourDamageToBaseDamageFactor() {
		return ArmourDamageToBaseDamageFactor;
	}

	public float GetCriticalChance() {
		return CriticalChance;
	}

	public float GetCriticalDamageMultiplier() {
		return CriticalDamageMultiplier;
	}
}
