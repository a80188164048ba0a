/// <summary>
/// An ability that multiplies the plane's outgoing damage by Arg1.
/// </summary>
public class DamageAbility : AttackAbility {
}
