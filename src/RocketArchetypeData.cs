/*
 * Base stats for a rocket archetype. RocketInstanceData reads upgRange, upgCounter, upgDamage,
 * upgLockon, upgCooldown and upgAbility from here as the base values that upgrade multipliers
 * scale.
 */
using UnityEngine;

public class RocketArchetypeData : BaseData {
	
	public RocketArchetypeData() {}
	
	public float upgRange { get; set; }
	public float upgCounter { get; set; }
	public float upgDamage { get; set; }
	public float upgCooldown { get; set; }
	public float upgLockon { get; set; }
	public float upgAbility { get; set; }
	
	public float lockOnAmiabilityTime { get; set; }
	public float doubleLockOnTime { get; set; }

	public float evadeRadius { get; set; }
	public float evadeDegreePerSecond { get; set; }
    /// <summary>
    /// Reticule size and scale default to 4 and 1 when they are never assigned.
    /// </summary>
    private int _iReticuleSize = 4;
    public int reticuleSize
    {
        get
        {
            return _iReticuleSize;
        }
        set
        {
            _iReticuleSize = value;
        }
    }
    private float _fReticuleScale = 1f;
    public float reticuleScale
    {
        get
        {
            return _fReticuleScale;
        }
        set
        {
            _fReticuleScale = value;
        }
    }
}
