/*
 * Holds the battle HUD's scene references and exposes them to combat code through a static
 * instance, which is set by whichever HUDHandler awakes last. The methods only toggle, fill or
 * return the assigned objects, so each field must be set in the scene first.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The battle HUD: plane tracking icons, gun hit feedback, the counter-measure lock gauge and the
/// missile tracker.
/// </summary>
public class HUDHandler : MonoBehaviour {
	public static HUDHandler HUDHandlerInstance { get; private set; }

	public RectTransform PlayerPlaneTrackingIcon;
	public RectTransform enemyPlaneTrackingIconRectTransform;
	public GameObject gunHitDisplay;
	public GameObject counterMeasureCoolingDownDisplay;
	public Image counterMeasureLockFill;
	public RectTransform missileTracker;

	public HUDStage CurrentStage { get; private set; }

	void Awake() {
		HUDHandlerInstance = this;
	}

	public void ToggleGunHitDisplay(bool bShow) {
		gunHitDisplay.SetActive(bShow);
	}

	public void ToggleCounterMeasureCoolingDownState(bool bCoolingDown) {
		counterMeasureCoolingDownDisplay.SetActive(bCoolingDown);
	}

	/// <summary>
	/// Unity clamps Image.fillAmount to the range 0 to 1, so fractions outside it show an empty or
	/// full gauge.
	/// </summary>
	public void UpdateCounterMeasureLock(float fLockOnFraction) {
		counterMeasureLockFill.fillAmount = fLockOnFraction;
	}

	public void ChangeStage(HUDStage eStage) {
		CurrentStage = eStage;
	}

	public RectTransform GetMissileTracker() {
		return missileTracker;
	}
}
