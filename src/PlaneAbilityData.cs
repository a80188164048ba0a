/*
 * Plane-specific ability type that adds nothing to AbilityData.
 */
using UnityEngine;

public class PlaneAbilityData : AbilityData
{
	public PlaneAbilityData() {}
}
