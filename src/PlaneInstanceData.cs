using System.Globalization;

/// <summary>
/// A player-owned plane; its equipped skin's boosts are kept as "name:value|name:value".
/// </summary>
public class PlaneInstanceData : BaseData {
	public PlaneInstanceData() {}

	public string equippedSkinBoosts { get; set; }

	/// <summary>
	/// The equipped skin's boost of that name, 0 when it has none.
	/// </summary>
	public float GetBoostBySkin(string boostName) {
		if (string.IsNullOrEmpty(equippedSkinBoosts))
			return 0.0f;

		foreach (string boost in equippedSkinBoosts.Split('|')) {
			string[] breakdown = boost.Split(':');
			if (breakdown[0] == boostName)
				return float.Parse(breakdown[1], CultureInfo.InvariantCulture);
		}
		return 0.0f;
	}
}
