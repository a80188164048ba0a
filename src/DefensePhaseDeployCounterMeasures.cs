/*
 * Runs the player's countermeasure defence against incoming missiles from OnGUI. On every GUI
 * event it walks the incoming-missile list and uses each missile's CounterMeasureEnergy as a
 * countdown: the value falls below zero while locking, is held at -CounterMeasureLockOnTime once
 * locked, and becomes NaN when a tap arrives during lock, which deploys a countermeasure with
 * certain success. The missile at the head of the list drives the HUD lock fraction, the lock
 * state and the tracker position through UpdateUI and UpdateMissileTracker. On_Tap only raises a
 * flag, which the next OnGUI call reads and always clears at its end. If Start fails to wire the
 * screen-distance delegate, missile processing is skipped.
 */
using UnityEngine;
using System;

/// <summary>
/// Deploy counter measures.
/// 
/// Sets a global lock on time to prevent spamming the touch interface
/// </summary>
public class DefensePhaseDeployCounterMeasures : MonoBehaviour 
{
   [SerializeField]
   public Texture[] Reticules;
   [SerializeField]
   private Texture[] keepReticules;

   private GUI_Crosshair_Position reticule;

   private Func<Transform, float> getScreenDistForTarget;

   public float CounterMeasureLockOnTime = 2.5f;
   [SerializeField]
   public int CounterSize = 3;

   /// <summary>
   /// Static, reset in Start and raised once for each countermeasure deployed against a locked
   /// missile.
   /// </summary>
   public static int dodged { get; private set; }

   private RectTransform _xfrmMissileTracker = null;
   [SerializeField]
   private HUDEnemyTrackerInnerHandler _missileTrackerInner;
   [SerializeField]
   private HUDEnemyTrackerOuterHandler _missileTrackerOuter;
   
   void Start () 
   {
      // Each setup step has its own try, so a failure is logged and the later steps still run.
      try {
         SetupReticuleTextures();
      }
      catch(Exception e){
         Debug.LogErrorFormat("[SSLog] Countermeasure SetupReticuleTextures {0}", e.Message);
      }

       try {
           // This keeps a reference to the same, already filtered array, which OnGUI restores if
           // Reticules becomes null outside the defending state.
           keepReticules = Reticules;
           dodged = 0;
           Input_Manager inputManager = Input_Manager.Instance;
           this.getScreenDistForTarget += inputManager.getScreenDistForTarget;
           // Unsubscribed in OnDestroy so a destroyed instance gets no more taps.
           EasyTouch.On_TouchStart += On_Tap;
       }
       catch(Exception e){
           Debug.LogErrorFormat("[SSLog] Countermeasure normal step {0}", e.Message);
       }


	   try {
           // Only the first crosshair returned is used.
           GUI_Crosshair_Position[] crosshairs = FindObjectsOfType<GUI_Crosshair_Position>();
           foreach (var crosshair in crosshairs) {
               reticule = crosshair;
               break;
           }
       }
	   catch(Exception e){
           Debug.LogErrorFormat("[SSLog] defensePhase reticule {0}", e.Message);
       }
   }

    void OnDestroy() {
        EasyTouch.On_TouchStart -= On_Tap;
    }

   bool _bTapped = false;

   /// <summary>
   /// A tap counts only on the right half of the screen, during missile defence or while missiles
   /// are incoming, and only once the lock state is Locked.
   /// </summary>
   private void On_Tap( Gesture g ) {
        if (g.startPosition.x > Screen.width/2f) {
            var player = FactionExtension.Get<Weapon_Manager_Missile>(Faction.Player);
            if ( Attack_Defend_Manager.CurrentCombatPhase == Attack_Defend_Manager.CombatPhase.MissileDefense ||
                 ( player != null && player.IncomingMissiles.Count > 0)
               ) {
                if ( _eLockOnState == Weapon_Manager_Missile.LockOnState.Locked )
                    _bTapped = true;
            }
        }
   }
   
   /// <summary>
   /// Overheated countermeasures tint the reticule translucent red. The HUD is updated only when
   /// the colour changes, not on every GUI event.
   /// </summary>
   void UpdateReticuleColor() {
      // change reticule color to reflect cool down state
      Color clrReticule = 
        FactionExtension.Get<Weapon_Manager_Missile>(Faction.Player).IsCounterMeasureOverheated() ?
          new Color(1f, 0, 0, 0.25f) :
          Color.white;
      
		if(reticule.Color != clrReticule)
		{
        if (HUDHandler.HUDHandlerInstance != null) {
            HUDHandler.HUDHandlerInstance.ToggleCounterMeasureCoolingDownState(FactionExtension.Get<Weapon_Manager_Missile>(Faction.Player).IsCounterMeasureOverheated());
        }
			reticule.Color = clrReticule;
		}
   }

   private float _fLastLockOnFraction = 0;
   private Weapon_Manager_Missile.LockOnState _eLockOnState = Weapon_Manager_Missile.LockOnState.Invalid;

   void UpdateLockOnState(float fMaxCounterMeasureEnergy, bool bOutOfReticule) {

       if (HUDHandler.HUDHandlerInstance != null) {

           // The fraction is energy over lock-on time, clamped to 0..1; with lock-on time 2.5 and
           // energy 1 it is 0.4. A rising fraction means Locking, reaching 1 from below means
           // Locked, and out-of-reticule progress overrides both with OutOfRange.
           float fLockOnFraction = Math.Max(0, Math.Min(1, fMaxCounterMeasureEnergy / CounterMeasureLockOnTime));
           HUDHandler.HUDHandlerInstance.UpdateCounterMeasureLock(fLockOnFraction);
           if (fLockOnFraction > _fLastLockOnFraction)
               _eLockOnState = Weapon_Manager_Missile.LockOnState.Locking;
           if (_fLastLockOnFraction < 1.0f && fLockOnFraction == 1.0f)
               _eLockOnState = Weapon_Manager_Missile.LockOnState.Locked;
           if (bOutOfReticule && fLockOnFraction > 0)
               _eLockOnState = Weapon_Manager_Missile.LockOnState.OutOfRange;
           _fLastLockOnFraction = fLockOnFraction;
       }
   }

   void UpdateUI(float fMaxCounterMeasureEnergy, bool bOutOfReticule){
		if (reticule != null) {
        // The defending UI runs only while countermeasures are positive or equal to -1; otherwise
        // the texture is cleared, the HUD lock is reset and the stage switches to gun defence.
        if((FactionExtension.Get<Weapon_Manager_Missile>(Faction.Player).CounterMeasures > 0 || FactionExtension.Get<Weapon_Manager_Missile>(Faction.Player).CounterMeasures == -1) && Reticules != null){
              // colorize reticules that are cooling down
              if (Attack_Defend_Manager.CurrentGameState == Attack_Defend_Manager.gameState.defending) {
                  // update lock-on state
                  if ( CounterMeasureLockOnTime != 0 )
                      UpdateLockOnState(fMaxCounterMeasureEnergy, bOutOfReticule);
                  UpdateReticuleColor();
              }
        }
        else {
            if (reticule.DefenseTexture != null) {
                reticule.DefenseTexture = null;
            }
            if (HUDHandler.HUDHandlerInstance != null) {
                HUDHandler.HUDHandlerInstance.ToggleCounterMeasureCoolingDownState(false);
                HUDHandler.HUDHandlerInstance.UpdateCounterMeasureLock(0);
                HUDHandler.HUDHandlerInstance.ChangeStage(HUDStage.GunDefenceStage);
            }
        }
		}
	}

   void OnGUI (){
      bool bSetDefenseTexture = false;
      // Overheating cancels any pending tap before missiles are processed.
      if(FactionExtension.Get<Weapon_Manager_Missile>(Faction.Player).IsCounterMeasureOverheated()){
         _bTapped = false;
      }

      if ( Attack_Defend_Manager.CurrentGameState != Attack_Defend_Manager.gameState.defending && 
           Reticules == null && keepReticules != null )
      {
         Reticules = keepReticules;
      }

      if (getScreenDistForTarget != null) {
        bool bOutOfReticule = false;

        int nNumIncoming = FactionExtension.Get<Weapon_Manager_Missile>(Faction.Player).IncomingMissiles.Count;

        float fMaxCounterMeasureEnergy = 0;
        float fCounterLeftMergeTime = 0;
        CounterMeasure nextCM = null;
        // nIndex counts every node, including skipped ones, so index 0 means the head of the list
        // only.
        var node = FactionExtension.Get<Weapon_Manager_Missile>(Faction.Player).IncomingMissiles.First;
        var nIndex = 0;
        while (node != null) {
          var missile = node.Value;
          if (missile == null || !missile.gameObject.activeSelf) {
            node = node.Next;
            nIndex++;
            continue;
          }
            // A NaN energy marks a missile already countered, so it is passed over on later GUI
            // events.
            if ( !float.IsNaN(missile.CounterMeasureEnergy) ) {
                float fDistance = getScreenDistForTarget(missile.transform);

                fDistance = 1f;

                float fCounterEnergy = missile.CounterMeasureEnergy;

                if ( fCounterEnergy > 0 || FactionExtension.Get<Weapon_Manager_Missile>(Faction.Player).CounterMeasures == 0 ) {
                    //check for missile lock countdown
                    // missile is flying counter-flare trajectory, no need for additional counter flares
                    fCounterEnergy = 0;
                } else if (fDistance > 1f) {
                    if (nIndex == 0) {
                        bOutOfReticule = true;
                        fCounterEnergy = 0;
                        missile.ChangeLockState( Weapon_Manager_Missile.LockOnState.OutOfMissiles);
                    }
                } else if (! FactionExtension.Get<Weapon_Manager_Missile>(Faction.Player).IsCounterMeasureOverheated ()) {
                  // The missile is locked once its energy reaches -CounterMeasureLockOnTime. A tap
                  // then sets NaN to trigger deployment; without a tap the energy is held at the
                  // limit.
                  if (fCounterEnergy <= -CounterMeasureLockOnTime) {
                    if ( _bTapped ) {
                        fCounterEnergy = float.NaN;
                        missile.ChangeLockState( Weapon_Manager_Missile.LockOnState.OutOfRange);
                        missile.ShowTracker(false);
                  }
                  else {
                     fCounterEnergy = -CounterMeasureLockOnTime;
                     missile.ChangeLockState( Weapon_Manager_Missile.LockOnState.Locked);
                    }
                  }
                  else {
                    //i.e. use multiple counter usage; OnGUI runs for several events a frame, the
                    //energy drops once, on repaint
                    if (Event.current.type == EventType.Repaint)
                        fCounterEnergy -= Math.Max( float.Epsilon, Time.deltaTime);
					  missile.ChangeLockState( Weapon_Manager_Missile.LockOnState.Locking);
                  }
                }
                

                // Writing the value back to the missile is what carries the countdown across GUI
                // events and frames.
                missile.CounterMeasureEnergy = fCounterEnergy;
                if ( float.IsNaN(missile.CounterMeasureEnergy) ) {
                    // A countered missile reports full lock progress, so the HUD shows a completed
                    // lock on that pass.
                    fMaxCounterMeasureEnergy = CounterMeasureLockOnTime;

                    var deployer = FactionExtension.Get<Weapon_Manager_Missile>(Faction.Player);
                    CounterMeasure cm = deployer.DeployIncapableCounterMeasures();
                    if ( cm != null ) {
                        cm.SuccessProbability = 1;
                        ++dodged;
                        missile.ShowTracker(false);
                    }

                } else {
                    // Energy is negative while locking, so negating it gives lock progress, and
                    // the largest value across missiles is kept.
                    fMaxCounterMeasureEnergy = Math.Max( fMaxCounterMeasureEnergy, -missile.CounterMeasureEnergy );

                    #region tracker code
                    Color vLastColor = GUI.color;
                    // Viewport coordinates run 0..1 across the camera view, and only the head
                    // missile moves the HUD tracker.
                    var vScreen = Camera.main.WorldToViewportPoint(missile.transform.position);
                    var anchValues = vScreen - new Vector3(0.5f, 0.5f, 0);
                    if (nIndex == 0) {
                        UpdateMissileTracker(vScreen);
                    }
                    
                    // The offset from the centre is doubled so the screen edges sit at ±1, y is
                    // flipped for GUI space, and it is scaled to fit the ±1 square without
                    // changing direction before being mapped to pixels. Viewport (1.5, 0.5)
                    // becomes (2, 0), then (1, 0), and ends on the right screen edge.
                    anchValues = 2 * new Vector3(anchValues.x, -anchValues.y, 0);
                    if (Mathf.Abs(anchValues.x) > 1) {
                        anchValues *= (1f / Mathf.Abs(anchValues.x));
                    }
                    if (Mathf.Abs(anchValues.y) > 1) {
                        anchValues *= (1f / Mathf.Abs(anchValues.y));
                    }
                    anchValues *= 0.5f;
                    anchValues.x += 0.5f;
                    anchValues.y += 0.5f;
                    anchValues.x *= Screen.width;
                    anchValues.y *= Screen.height;
                    
                    #endregion
                }

                // Only the head missile's progress reaches UpdateUI, since the running maximum
                // holds just its value at this point.
                if (nIndex == 0)
                    fCounterLeftMergeTime = fMaxCounterMeasureEnergy;
            }
        node = node.Next;
        nIndex++;
    }
		
        UpdateUI(fCounterLeftMergeTime, bOutOfReticule);

        if (FactionExtension.Get<Damage_Manager_AI>(Faction.Player).Health <= 0) {
            // Clearing the delegate on player death makes every later OnGUI skip missile
            // processing.
            getScreenDistForTarget = null;
        } else if ( _bTapped && nextCM == null && bSetDefenseTexture ) {
            nextCM = FactionExtension.Get<Weapon_Manager_Missile>(Faction.Player).DeployIncapableCounterMeasures();
            if ( nextCM != null ) {
               nextCM.SuccessProbability = 1;
            }
        }
      }
      _bTapped = false;
   }

   private void SetupReticuleTextures()
   {
	   if(Reticules != null)
	   {
		System.Collections.Generic.List<Texture> matchingTextures = new System.Collections.Generic.List<Texture> ();
		foreach (Texture texture in Reticules) {
            if (texture == null) continue;
			// Keeps textures whose name contains "-" followed by CounterSize, so CounterSize 3
			// matches "-3". Matches are moved to the front and the array is cut to their count;
			// with no match the array is left unchanged.
			if (texture.name.Contains ("-" + CounterSize)) {
				matchingTextures.Add (texture);
			}
		}
		
 		if (matchingTextures.Count > 0) {
			for (int i = 0; i < Reticules.Length; ++i) {
				Reticules [i] = (i < matchingTextures.Count) ? matchingTextures [i] : null;
			}
			Array.Resize (ref Reticules, matchingTextures.Count);
		}
	   }
    }

   void RestructureTrackers() { 
   }

   void UpdateMissileTracker(Vector3 vScreen) {
       // The tracker is fetched from the HUD on first use and cached. Both anchors are set to the
       // viewport point, so it sits at the missile's normalised screen position.
       if (_xfrmMissileTracker == null) {
           if (HUDHandler.HUDHandlerInstance != null) {
               var missileTracker = HUDHandler.HUDHandlerInstance.GetMissileTracker();
               if (missileTracker) {
                   _xfrmMissileTracker = missileTracker;
               }
           }
           RestructureTrackers();
       }
       if (_xfrmMissileTracker) {
           _xfrmMissileTracker.anchorMax = _xfrmMissileTracker.anchorMin = vScreen;
       }

    }

    bool IsValidTracker(MonoBehaviour tracker) {
       return tracker != null && tracker.isActiveAndEnabled;
    }
}
