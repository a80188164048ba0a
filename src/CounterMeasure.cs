/// <summary>
/// A deployed counter measure and its chance to draw a missile away.
/// </summary>
public class CounterMeasure {
	public float SuccessProbability;
}
