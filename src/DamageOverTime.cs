/// <summary>
/// One running damage over time: TickDamage every Tick seconds until EndTime.
/// </summary>
public class DamageOverTime {
	public string AbilityName;
	public float Duration;
	public float Tick;
	public float TickDamage;
	public float EndTime;
	public PassiveAbility WeaponAbility;
	public AttackAbility PlaneAbility;
}
