/// <summary>
/// One upgrade table: increase holds the multiplier for each upgrade level.
/// </summary>
public class UpgradeData {
	public UpgradeData() {}

	public int index { get; set; }
	public float[] increase;
}
