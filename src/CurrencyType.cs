/// <summary>
/// The game's two currencies.
/// </summary>
public enum CurrencyType {
	softCurrency,
	hardCurrency
}
