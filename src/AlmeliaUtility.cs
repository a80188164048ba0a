/// <summary>
/// The older name of StratoUtility, kept for its callers.
/// </summary>
public class AlmeliaUtility : StratoUtility {
}
