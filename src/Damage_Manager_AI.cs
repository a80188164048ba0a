/*
 * Tracks one plane's health, armour and temporary extra pools, and runs each hit through an
 * outgoing multiplier, a critical roll, the armour layers and then health. Start caches named
 * child particle systems and contrails. TakeDamage plays hit sparks and the smoke trail, and
 * DestroyAfterSeconds turns them off before raising the static destruct event. Damage-over-time
 * entries are keyed by ability name, and each runs a coroutine that calls TakeDamage once per
 * tick. Floating damage numbers are created under the faction's HUD tracking icon, tweened upward
 * while fading, and held by weak references so new ones can be spaced below older ones. Health
 * starts at zero, so setHealthAndArmour must run before hits can reduce it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class Damage_Manager_AI : MonoBehaviour {
	public enum DamageTextType { Health, Armour, Counter };
	public float MaxHealth { get; private set; }
	public float Health { get; private set; }
	public float ExtraHealth { get; set; }

	public float MaxArmour { get; private set; }
	public float Armour { get; private set; }
	public float ExtraArmour { get; set; }

	/// <summary>
	/// The backing field defaults to 1, so a multiplier or divider left unset has no effect.
	/// </summary>
	public float ExtraHeatDivider {
		get {
			return _fExtraHeatDivider;
		}
		set {
			_fExtraHeatDivider = value;
		}
	}

	public float ExtraGunHeatMultiplier {
		get {
			return _fExtraGunHeatMultiplier;
		}
		set {
			_fExtraGunHeatMultiplier = value;
		}
	}

	public float ExtraGunFiringRate {
		get {
			return _fExtraGunFiringRate;
		}
		set {
			_fExtraGunFiringRate = value;
		}
	}

	public delegate void destructionHandler(Damage_Manager_AI sender);
	public delegate void OnPlaneDeathFunc(Faction eFaction);
	/// <summary>
	/// Static and shared by every plane; the IsDead setter calls it with the dying plane's faction.
	/// </summary>
	public static OnPlaneDeathFunc onPlaneDeathDelegate = null;

	public GameObject bigexplosion;
	private toggle toggleExplosion = null;
	private ParticleSystem smokeTrail = null;
	private bool _isDead = false;
	public bool IsDead {
		get { return _isDead; }
		// Every assignment, not only the first, disables the owner's plane ability and fires
		// onPlaneDeathDelegate; TakeDamage assigns it only once Health reaches zero.
		private set {
			_isDead = value;
			Abilities ownerAbility = FactionExtension.Get<Abilities>(GetFaction());
			if (ownerAbility != null && ownerAbility.PlaneAbility != null)
			{
				ownerAbility.PlaneAbility.Enable(enableAbility: false);
			}
			onPlaneDeathDelegate(GetFaction());
		}
	}
	/// <summary>
	/// Counts only health actually lost after the keep-minimum clamp, excluding armour and extra
	/// health; setHealthAndArmour resets it.
	/// </summary>
	public float TotalDamageTaken { get; private set; }

	private readonly List<TrailRenderer> contrails = new List<TrailRenderer>();
	private readonly List<ParticleSystem> hitSparks = new List<ParticleSystem>();
	private readonly List<ParticleSystem> explosions = new List<ParticleSystem>();

	private float _fExtraHeatDivider = 1.0f;
	private float _fExtraGunFiringRate = 1.0f;
	private float _fExtraGunHeatMultiplier = 1.0f;

	private GameObject[] HealthBar = new GameObject[2];

	private IEnumerator _dotCoroutine = null;
	/// <summary>
	/// Keyed by AbilityName, so applying the same ability again extends the running entry instead
	/// of stacking a second coroutine.
	/// </summary>
	private Dictionary<string, DamageOverTime> _dotHashMap = new Dictionary<string, DamageOverTime>();

	/// <summary>
	/// Static, so subscribers hear about every plane, and the sender argument tells them which one.
	/// </summary>
	public static event destructionHandler destruct = null;

	private Faction GetFaction()
	{
		if (IsThisPlayer())
		{
			return Faction.Player;
		}
		return Faction.Enemy;
	}

	public static bool DamageTextEnabled { get; set; }

	/// <summary>
	/// The flag is static, so each plane that wakes switches damage text back on for all planes.
	/// </summary>
	void Awake(){
		DamageTextEnabled = true;
	}

	/// <summary>
	/// An entry goes dead only when the garbage collector reclaims the text object;
	/// keepDistanceBetweenTexts also checks Unity's null so destroyed but uncollected objects are
	/// skipped.
	/// </summary>
	private List<WeakReference> listDamageText = new List<WeakReference> ();

	void Start() {
		// The parent must carry a toggle component, because DestroyAfterSeconds calls
		// startExplosion on it.
		toggleExplosion = transform.parent.gameObject.GetComponent<toggle>();

		ParticleSystem[] particleSystems = gameObject.GetComponentsInChildren<ParticleSystem>();
		for(int i = 0; i < particleSystems.Length; i++) {
			// Matching is by exact GameObject name; matched systems are stopped so they play only
			// on demand, and unmatched ones are left alone.
			switch (particleSystems[i].name) {
				case "P_FX_Ricochet":
					particleSystems[i].Stop();
					hitSparks.Add(particleSystems[i]);
					break;
				case "FX_SmokeTrail":
					particleSystems[i].Stop();
					smokeTrail = particleSystems[i];
					break;
				case "DeathSmoke":
				case "FX_Explosion":
					particleSystems[i].Stop();
					explosions.Add(particleSystems[i]);
					break;
			}
		}

		TrailRenderer[] trailRenderers = gameObject.GetComponentsInChildren<TrailRenderer> ();

		for (int i = 0; i < trailRenderers.Length; i++) {
			switch (trailRenderers[i].name) {
			case "P_FX_ContrailLeft":
			case "P_FX_ContrailRight":
				contrails.Add(trailRenderers[i]);
				break;
			}
		}
	}

	/// <summary>
	/// Only the hit sparks are stopped and have their components destroyed here.
	/// </summary>
	void OnDestroy(){
		if (hitSparks != null) {
			for (int i = 0; i < hitSparks.Count; i++){
				if(hitSparks[i] != null){
					hitSparks[i].Stop ();
					Destroy(hitSparks[i]);
					hitSparks[i] = null;
				}
			}
			hitSparks.Clear ();
		}
	}

	void Update () {
		listDamageText.RemoveAll ((x)=>{return !x.IsAlive;});
	}

	/// <summary>
	/// Resets current values to the new maxima and clears the damage total; ExtraHealth and
	/// ExtraArmour are left as they are.
	/// </summary>
	public void setHealthAndArmour(float healthData, float armourData) {
		MaxHealth = healthData; Health = healthData;
		MaxArmour = armourData; Armour = armourData;
		TotalDamageTaken = 0.0f;
	}
	
	public void destroyed() {
		if (destruct != null)
 		{
			destruct(this);
		}
 	}

	/// <summary>
	/// Must be started as a coroutine. After the delay it plays the explosion, stops the smoke and
	/// hides the contrails, then raises destruct.
	/// </summary>
	public IEnumerator DestroyAfterSeconds(float seconds) {
		
		yield return new WaitForSeconds(seconds);
		toggleExplosion.startExplosion ();
		if (smokeTrail != null) {
			smokeTrail.Stop();
		}
		
		foreach (TrailRenderer contrail in contrails) {
			contrail.enabled = false;
		}
		destroyed();
	}

	/// <summary>
	/// Gets the damager's faction.
	/// </summary>
	/// <returns>The damager's faction.</returns>
	public Faction GetAttackerFaction()
	{
		// The attacker is taken to be the opposite side, so hits on the player's plane count as
		// enemy damage and the reverse.
		if (IsThisPlayer())
		{
			return Faction.Enemy;
		}
		return Faction.Player;
	}

	/// <summary>
	/// Gets the target faction.
	/// </summary>
	/// <returns>The target faction.</returns>
	public Faction GetTargetFaction()
	{
		if (IsThisPlayer())
		{
			return Faction.Player;
		}
		return Faction.Enemy;
	}

	/// <summary>
	/// Only a DamageAbility scales damage: Arg1 times the attacker's upgrade multiplier. For
	/// example, Arg1 1.5 and power 2 turn a 10 hit into 30. A null or other ability gives 1.
	/// </summary>
	private float GetDamageMultiplier(AttackAbility activePlaneAttackAbility) {
		float fDamageMultiplier = 1;
		if (activePlaneAttackAbility is DamageAbility) {
			float fPowerMultiplier =
				GameplayUtil.GetPlaneUpgradeAbilityMultiplier (GetAttackerFaction ());
			fDamageMultiplier = activePlaneAttackAbility.Arg1  
				* fPowerMultiplier;
		}
		return fDamageMultiplier;
	}

	private bool IsThisPlayer() {
		// A reference comparison with the plane registered for the player; any other instance
		// counts as enemy.
		return ( FactionExtension.Get<Damage_Manager_AI> (Faction.Player) == this );
	}

	/// <summary>
	/// Chooses the HUD icon that damage text is parented under, so numbers appear beside the plane
	/// that was hit.
	/// </summary>
	private GameObject getPlaneTracker() {
		GameObject goPlaneTracker = null;
		if (IsThisPlayer ()) {
			goPlaneTracker =
				HUDHandler.HUDHandlerInstance.PlayerPlaneTrackingIcon.gameObject;
		} else {
			goPlaneTracker = 
				HUDHandler.HUDHandlerInstance.enemyPlaneTrackingIconRectTransform.gameObject;
		}
		return goPlaneTracker;
	}

	/// <summary>
	/// Armour damage is base damage times the weapon's armour factor, capped at the armour left.
	/// With armour 5, damage 10 and factor 2, the result is min(5, 20) = 5.
	/// </summary>
	private float calculateArmourDamage(float armour, float baseDamage, PassiveAbility weaponAbility) {
		float fArmourDamageFactor = 1;
		if(weaponAbility != null){
			fArmourDamageFactor = weaponAbility.GetArmourDamageFactor();
		}
		float damageToArmour = baseDamage * fArmourDamageFactor;
		float maxDamageToArmour = Mathf.Min(armour, damageToArmour);
		return maxDamageToArmour;
	}

	/// <summary>
	/// The damage passed through is base damage minus armour damage times the conversion factor,
	/// floored at 0. With base 10, armour damage 5 and factor 0.5, 7.5 passes through; without an
	/// ability the factor is in effect 1, so 5 passes.
	/// </summary>
	private float calculateRemainingDamageAfterArmourDamage(float baseDamage, float armourDamage, PassiveAbility weaponAbility) {
		float fRemainingDamage = 0;
		// armourDamage is the ACTUAL amount of damage dealt to armour
		if(weaponAbility != null){
			float fArmourDamageToBaseDamageFactor = weaponAbility.GetArmourDamageToBaseDamageFactor();
			fRemainingDamage = Mathf.Max(
				0.0f, 
				(baseDamage - (armourDamage * fArmourDamageToBaseDamageFactor) )
			);
		}else{
			fRemainingDamage = Mathf.Max(0.0f, (baseDamage - armourDamage));
		}
		return fRemainingDamage;
	}

	/// <summary>
	/// Lowers the given armour pool and adds to the shared armour total through ref, then returns
	/// what is left for the next layer.
	/// </summary>
	private float processArmourDamage(
		float amount, PassiveAbility weaponAbility, 
		ref float armour, 
		ref float accumulatedDamage){
		float fResultantDamage = 0;
		// calculateArmourDamage gets the ACTUAL amount of damage dealt to armour this round
		float fDamageToArmour = calculateArmourDamage (armour, amount, weaponAbility);
		accumulatedDamage += fDamageToArmour;
		armour -= fDamageToArmour;
		fResultantDamage = calculateRemainingDamageAfterArmourDamage(amount, fDamageToArmour, weaponAbility);
		return fResultantDamage;
	}

	public void TakeDamage(float amount, PassiveAbility weaponAbility, AttackAbility activePlaneAttackAbility) {
		// A keep fraction of 0 lets health fall all the way to zero.
		TakeDamage (amount, 0.0f, weaponAbility, activePlaneAttackAbility);
	}

	/// <summary>
	/// Random.value is compared with the chance, so a chance of 0.25 crits about a quarter of hits.
	/// A chance of 0 or less skips the roll entirely.
	/// </summary>
	private float ProcessCriticalDamage(PassiveAbility weaponAbility, float amount) {
		if (weaponAbility == null) {
			return amount;
		}

		float fmCriticalChance = weaponAbility.GetCriticalChance ();

		if (fmCriticalChance > 0) {
			float fDamageRoll = UnityEngine.Random.value;
			if (fDamageRoll < fmCriticalChance) {
				float fmCriticalDamageMultiplier = weaponAbility.GetCriticalDamageMultiplier ();
				amount *= fmCriticalDamageMultiplier;
			}
		}
		return amount;
	}

	/// <summary>
	/// Drains the target faction's combo energy by everything this hit dealt, including armour;
	/// when nothing was dealt, the lookup is skipped.
	/// </summary>
	private void processCombo(float damageToArmour, float damageToHealth) {
		float totalDamage = (damageToArmour + damageToHealth);
		if (totalDamage > 0) {
			ComboController comboController 
				= FactionExtension.Get<ComboController>(GetTargetFaction());
			if (comboController) {
				comboController.DecreaseComboEnergy (totalDamage);
			}
		}
	}

	/// <summary>
	/// Steps in order: the over-time effect starts, then the multiplier, the critical roll,
	/// ExtraArmour, Armour, ExtraHealth and finally Health, with fKeepMinHealthFraction setting a
	/// floor.
	/// </summary>
	public void TakeDamage(float amount, float fKeepMinHealthFraction, PassiveAbility weaponAbility, AttackAbility activePlaneAttackAbility) {
		float fStartAmount = amount;
		float damageToHealth = 0;
		float damageToArmour = 0;

		// The over-time effect receives the raw amount, before the multiplier and the critical
		// roll.
		if (amount > 0 && (weaponAbility is PassiveAbilityOverTime)) {
			((PassiveAbilityOverTime)weaponAbility).EffectStart (amount);
		}

		amount *= GetDamageMultiplier (activePlaneAttackAbility); // used for outgoing damage 

		amount = ProcessCriticalDamage (weaponAbility, amount);

		//process extra armour:
		if (ExtraArmour > 0) {
			// Properties can't be passed by ref, so the value goes through a local and is written
			// back.
			float ExtraArmourCopy = ExtraArmour;
			amount = 
				processArmourDamage (amount, weaponAbility, ref ExtraArmourCopy, ref damageToArmour);
			ExtraArmour = ExtraArmourCopy;
		}

		//process regular armour:
		if (Armour > 0) {
			float ArmourCopy = Armour;
			amount = 
				processArmourDamage (amount, weaponAbility, ref ArmourCopy, ref damageToArmour);
			Armour = ArmourCopy;
		}

        //from here on, only damage to health
        if (ExtraHealth >= amount)
        {
            damageToHealth += amount;
            ExtraHealth -= amount;
            amount = 0.0f;
		} else {
			damageToHealth += ExtraHealth;
			amount -= ExtraHealth;
			ExtraHealth = 0.0f;
		}
		damageToHealth += amount;

		// Text and combo run before the dead check below, so hits on a plane that is already dead
		// still show numbers and drain combo.
		if (damageToArmour > 0) {
			drawDamageText (damageToArmour, DamageTextType.Armour);
		}
		if (damageToHealth > 0) {
			drawDamageText (damageToHealth, DamageTextType.Health);
		}

		processCombo (damageToArmour, damageToHealth);

		if (Health <= 0) {
			return;
		}

		float fHealthPrev = Health;
		float fReceivedDamage = 0;

		Health -= amount;
		// The floor is min(previous health, fraction × MaxHealth). With MaxHealth 100, Health 30,
		// fraction 0.2 and amount 50, the result is max(-20, 20) = 20. If health is already 10,
		// the floor is 10, so the hit leaves it unchanged rather than raising it.
		Health = Mathf.Max (Health, Mathf.Min (fHealthPrev, fKeepMinHealthFraction * MaxHealth));

		fReceivedDamage = fHealthPrev - Health;
		if (fReceivedDamage > 0) {
			TotalDamageTaken += fReceivedDamage;
		}

		// The int overload of Random.Range excludes its upper bound, so the pick is uniform over
		// the cached sparks.
		int sparkIndex = UnityEngine.Random.Range (0, hitSparks.Count);
		hitSparks [sparkIndex].Play ();

		// The gun-hit indicator depends on the player's active weapon, whichever plane took this
		// hit.
		Weapon_Manager activeWeapon = FactionExtension.Get<Weapon_Manager>(Faction.Player).getActiveWeapon();
		if (activeWeapon is Weapon_Manager_Gun) {
			HUDHandler.HUDHandlerInstance.ToggleGunHitDisplay (true);
		}

		// The smoke starts below half health and is not stopped here, even if health later rises;
		// DestroyAfterSeconds stops it.
		if (Health < (0.5f * MaxHealth)) {
			if (smokeTrail != null && smokeTrail.isPlaying == false) {
				smokeTrail.Play ();
			}
		}

		// The early return above keeps later hits from setting IsDead again after health reaches
		// zero.
		if (Health <= 0) {
			IsDead = true;
			// Only enemy kills count, and only while the tracker isn't paused. Plane types are
			// stored once each and kept in ordinal order, while the kill counter rises on every
			// kill.
			if (!AchievementTracker.Pause && !IsThisPlayer ()) {
				string currentEnemyPlane = Game_Manager.Instance.CurrentEnemyPlane;
				// Update achievement data
				if (!string.IsNullOrEmpty(currentEnemyPlane)) {
                    if (!AchievementTracker.PlaneTypesShotDown.Contains (currentEnemyPlane)) {
                        AchievementTracker.PlaneTypesShotDown.Add (currentEnemyPlane);
                        AchievementTracker.PlaneTypesShotDown.Sort(string.CompareOrdinal);
                    }
				}
				AchievementTracker.PlanesShotDown++;
			}

		}
	}



	/// <summary>
	/// The end time is checked before each wait, so the last tick can land after EndTime. With
	/// Duration 3 and Tick 1 from t=0, checks at 0, 1 and 2 give ticks at 1, 2 and 3. Removing the
	/// entry at the end lets a later AddDOT start a new coroutine.
	/// </summary>
	private IEnumerator doDamageOverTime(DamageOverTime dot) {
		while ( Time.timeSinceLevelLoad < dot.EndTime ) {
			yield return new WaitForSeconds (dot.Tick);
			TakeDamage (dot.TickDamage, dot.WeaponAbility, dot.PlaneAbility);
		}
		_dotHashMap.Remove(dot.AbilityName);
	}

	public void AddDOT(DamageOverTime dot) {
		if (_dotHashMap.ContainsKey(dot.AbilityName)) {
			// When refreshing, only the stored entry's end time moves; the new dot's tick damage
			// and interval are ignored.
			_dotHashMap[dot.AbilityName].EndTime = Time.timeSinceLevelLoad + dot.Duration;
			return;
		} else {
			dot.EndTime = Time.timeSinceLevelLoad + dot.Duration;
			StartCoroutine (doDamageOverTime (dot));
			_dotHashMap.Add (dot.AbilityName, dot);
		}
	}

	/// <summary>
	/// Over animationTime the text fades to zero alpha and rises 150 local units, both linearly,
	/// and the object is destroyed when the move completes.
	/// </summary>
	private void addTextTween(Color clrDamage, float animationTime, Text compText, GameObject goDamage){
		float yPos = goDamage.transform.localPosition.y + 150;
		Color finalColour = clrDamage;
		finalColour.a = 0;
		compText.color = clrDamage;
		compText.DOColor (finalColour, animationTime).SetEase (Ease.Linear).SetAutoKill (true);
		goDamage.transform.DOLocalMoveY (yPos, animationTime, false).SetEase (Ease.Linear).SetAutoKill (true).OnComplete (()=>{
			GameObject.Destroy(goDamage);
		});
		
		listDamageText.Add (new WeakReference (goDamage));
	}

	/// <summary>
	/// Each live text below y 50 pushes the new text 50 units beneath it, so the last match in the
	/// list sets the final position.
	/// </summary>
	private void keepDistanceBetweenTexts(GameObject goDamage){
		float yDistance = 0;
		foreach(WeakReference wr in listDamageText){
			if(wr.IsAlive){
				GameObject textObject = wr.Target as GameObject;
				if(textObject != null){
					float textPosLimit = 50;
					if(textObject.transform.localPosition.y < textPosLimit){
						yDistance = 50;
						
						Vector3 fixedPos = goDamage.transform.localPosition;
						fixedPos.y = textObject.transform.localPosition.y - yDistance;
						goDamage.transform.localPosition = fixedPos;
					}
				}
			}
		}
	}

	/// <summary>
	/// Health text goes 50 units right in red, armour 50 units left in blue and counter text
	/// centred in white, each raised 25. SetParent keeps local coordinates, so these offsets become
	/// relative to the tracker icon.
	/// </summary>
	private void animateText(DamageTextType eType, GameObject goDamage, GameObject objDmgTxtParent, string strDamage){
		var color = Color.blue;
		if (eType == DamageTextType.Health) {
			goDamage.transform.localPosition += new Vector3 (50,25);
			color = Color.red;
		} else if (eType == DamageTextType.Armour) {
			goDamage.transform.localPosition += new Vector3 (-50,25);
			color = Color.blue;
		}
		else if (eType == DamageTextType.Counter) {
			goDamage.transform.localPosition += new Vector3 (0,25);
			color = Color.white;
		}
		
		keepDistanceBetweenTexts (goDamage);
		
		goDamage.transform.SetParent (objDmgTxtParent.transform, false);
		Text textDamage = goDamage.GetComponent<Text> ();
		if (textDamage) {
			addTextTween (color, 4, textDamage, goDamage);
			textDamage.text = strDamage;
		}
	}

	/// <summary>
	/// Does nothing when text is globally off or when the tracker or prefab is missing; the prefab
	/// is loaded from Resources on every call.
	/// </summary>
	public void DrawText(string strText, DamageTextType eType) {
		if (!DamageTextEnabled) {
			return;
		}

		GameObject goPlaneTracker = getPlaneTracker();
		if (goPlaneTracker) {
			var prefab = Resources.Load ("Prefabs/Gameplay/DamageText");
			if (prefab) {
				GameObject goDamage =
					Instantiate (prefab) as GameObject;
				if (goDamage) {
					animateText (eType, goDamage, goPlaneTracker, strText);
				}
			}

		}
	}

	/// <summary>
	/// Amounts at or below float epsilon show nothing; others show two decimals, so 7.5 appears as
	/// "7.50".
	/// </summary>
	private void drawDamageText(float fDamage, DamageTextType eType) {
		if (fDamage <= Mathf.Epsilon) {
			return;
		}
		string strDamage = 
			fDamage.ToString("F2");
		DrawText (strDamage, eType);
	}

	private bool IsDebugInvulnerable() {
		return false;
	}
}
