using UnityEngine;

/// <summary>
/// One localised text asset under Resources/Localisation.
/// </summary>
public class LocalisationEntry : ScriptableObject {
	public string localisedString;
}
