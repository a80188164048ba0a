using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Finds the parts of each faction's plane; a plane is registered under its faction when it
/// enters the battle.
/// </summary>
public static class FactionExtension {
	private static Dictionary<Faction, GameObject> _planes = new Dictionary<Faction, GameObject>();

	public static void RegisterPlane(this Faction eFaction, GameObject plane) {
		_planes[eFaction] = plane;
	}

	/// <summary>
	/// The component T on the faction's plane or its children, or null.
	/// </summary>
	public static T Get<T>(this Faction eFaction) where T : Component {
		GameObject plane;
		if (!_planes.TryGetValue(eFaction, out plane) || plane == null)
			return null;
		T[] components = plane.GetComponentsInChildren<T>();
		return components.Length > 0 ? components[0] : null;
	}
}
