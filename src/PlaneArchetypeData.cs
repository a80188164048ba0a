/*
 * Base stat values for a plane archetype, one per upgradeable stat, plus a reticule counter scale.
 */
using UnityEngine;

public class PlaneArchetypeData : BaseData {
	
	public PlaneArchetypeData() {}

	public float upgHealth { get; set; }
	public float upgArmour { get; set; }
	public float upgEngine { get; set; }
	public float upgCounter { get; set; }
	public float upgAbility { get; set; }

    /// <summary>
    /// The scale is 1 until it is assigned.
    /// </summary>
    private float _fReticuleCounterScale = 1f;
    public float reticuleCounterScale
    {
        get
        {
            return _fReticuleCounterScale;
        }
        set
        {
            _fReticuleCounterScale = value;
        }
    }
}
