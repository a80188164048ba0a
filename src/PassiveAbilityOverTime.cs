/// <summary>
/// A weapon effect that keeps hurting its target: each hit starts, or extends, a damage over time
/// of TickDamageFactor of the hit every Tick seconds for Duration seconds.
/// </summary>
public class PassiveAbilityOverTime : PassiveAbility {
	public string AbilityName;
	public Faction TargetFaction = Faction.Enemy;
	public float Duration;
	public float Tick;
	public float TickDamageFactor;

	public void EffectStart(float amount) {
		Damage_Manager_AI target = FactionExtension.Get<Damage_Manager_AI>(TargetFaction);
		if (target != null) {
			DamageOverTime dot = new DamageOverTime();
			dot.AbilityName = AbilityName;
			dot.Duration = Duration;
			dot.Tick = Tick;
			dot.TickDamage = amount * TickDamageFactor;
			target.AddDOT(dot);
		}
	}
}
