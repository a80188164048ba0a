/// <summary>
/// Item kinds, told apart by their ID prefix (AnalyticsManager.ItemInfo.GetTypeFromID).
/// </summary>
public enum ItemType {
	none,
	plane,
	gun,
	missile,
	planeParts,
	weaponParts,
	sessionBuff,
	fuel,
	skinToken
}
