/// <summary>
/// An ability the pilot triggers; Arg1 is its strength.
/// </summary>
public class AttackAbility {
	public float Arg1;
	public bool IsEnabled { get; private set; }

	public void Enable(bool enableAbility) {
		IsEnabled = enableAbility;
	}
}
