/// <summary>
/// Helpers for store prices.
/// </summary>
public class InAppPurchaseHelper {
	/// <summary>
	/// How many minor units make one unit of the ISO 4217 currency: 100 for most, 1 for currencies
	/// without minor units (JPY, KRW...), 1000 for those with three (KWD, BHD...).
	/// </summary>
	public static int GetCurrencyMultiplier(string currencyCode) {
		switch (currencyCode) {
			case "BIF": case "CLP": case "DJF": case "GNF": case "ISK": case "JPY": case "KMF":
			case "KRW": case "PYG": case "RWF": case "UGX": case "UYI": case "VND": case "VUV":
			case "XAF": case "XOF": case "XPF":
				return 1;
			case "BHD": case "IQD": case "JOD": case "KWD": case "LYD": case "OMR": case "TND":
				return 1000;
			default:
				return 100;
		}
	}
}
