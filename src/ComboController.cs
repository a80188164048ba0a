using UnityEngine;

/// <summary>
/// A plane's combo energy; damage taken drains it.
/// </summary>
public class ComboController : MonoBehaviour {
	public float ComboEnergy;

	public void DecreaseComboEnergy(float amount) {
		ComboEnergy = Mathf.Max(0f, ComboEnergy - amount);
	}
}
