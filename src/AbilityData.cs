/// <summary>
/// Base of the ability rows.
/// </summary>
public class AbilityData : BaseData {
	public AbilityData() {}
}
