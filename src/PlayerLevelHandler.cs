/*
 * Runs the post-mission XP screen. Initialise writes the header, XP reward and level labels, sets
 * the start and end fractions of the secondary bar, and picks what runs when that bar finishes.
 * About three seconds later Update animates the bar for one second; the completion callback either
 * starts the transitionDelay wait before transitionCallback, or shows the level-up display and
 * runs a second pass from empty to the new level's fraction before that wait. All timing uses
 * Time.realtimeSinceStartup, so it ignores Time.timeScale, and skipDisplay can fire the transition
 * early.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class PlayerLevelHandler : MonoBehaviour {

    // Private data
    private float transitionDelay = 1.5f;

    [SerializeField]
    private WritingAnimation screenHeaderTF;

    [SerializeField]
    private Text currentLevelTF;
    [SerializeField]
    private Text nextLevelTF;
    [SerializeField]
    private Image primaryFillBar;
    [SerializeField]
    private Image secondaryFillBar;

    [SerializeField]
    private Text XPRewardDisplayTF;
    [SerializeField]
    private AudioClip XPGainedSound;
    [SerializeField]
    private AudioClip levelUpSound;

    [SerializeField]
    private GameObject LevelUpDisplay;
    private Action transitionCallback;
    /// <summary>
    /// One timestamp shared by the start delay, each bar pass and the transition wait; every phase
    /// resets it when it begins.
    /// </summary>
    private float cachedTimeSinceStartup;
    private float LerpVal = 0f;
    private bool bAnimatingBar = false;
    /// <summary>
    /// Makes the delayed kick-off in Update happen only once; the level-up pass starts by setting
    /// bAnimatingBar directly.
    /// </summary>
    private bool animatedOnce = false;
    private float startFrac = 0f;
    private float endFrac = 0f;
    private Action barAnimationCompleteCallback;
    private bool bTransitioning = false;
    private float transitionCount = 0f;
    private PlayerLevelData nextLevel;
    /// <summary>
    /// Progress fraction inside the new level, kept from Initialise for the second bar pass after a
    /// level-up.
    /// </summary>
    private float nextLevelFrac = 0f;

    // Public methods
    public void Initialise(int awardedXP, bool bSuccess, Action transitionCallback) {

        //Set Callback
        this.transitionCallback = transitionCallback;

        //References
        PlayerLevelData currentLevel = GlobalAppData.GlobalAppDataInstance.GetPlayerLevel(-1);

        //Cache current stuff
        int currentXP = GlobalAppData.GlobalAppDataInstance.gameDataHandler.PlayerProfile.XP;
        bool bIsMaxLevel = GlobalAppData.GlobalAppDataInstance.PlayerIsMaxLevel();

        //Set header text
        string headerText = bSuccess ? "missionWon" : "missionLost";
        screenHeaderTF.Initialise(GlobalAppData.GlobalAppDataInstance.GetLocalisationEntry("ResultScreen", headerText).localisedString);

        //SFX
        if (XPGainedSound != null) {
            AudioManager.AudioManagerInstance.PlaySFX(XPGainedSound, false);
        }

        // Set xp reward...
        if (XPRewardDisplayTF != null) {
            XPRewardDisplayTF.text = "+" + awardedXP.ToString() + "XP";
            if(GlobalAppData.GlobalAppDataInstance.gameDataHandler.globalVariables.Boost_XP != 1f) {
                // The bracket shows the part added by the boost, awardedXP - awardedXP / Boost_XP;
                // 150 XP with Boost_XP 1.5 shows "+150XP (+50)".
                XPRewardDisplayTF.text = "+" + awardedXP.ToString() + "XP (+" + (awardedXP - (awardedXP / GlobalAppData.GlobalAppDataInstance.gameDataHandler.globalVariables.Boost_XP)) + ")" ;
            }
        }

        // Level display
        if(currentLevelTF != null) {
            currentLevelTF.text = currentLevel.PlayerLevel.ToString();
        }

        // Next level display... 
        if(nextLevelTF != null) {
            nextLevelTF.text = (bIsMaxLevel) ? "MAX" : (currentLevel.PlayerLevel + 1).ToString();
        }

        // Animate level bar...
        if(bIsMaxLevel) {
            if (currentXP + awardedXP < currentLevel.XPBase + currentLevel.XPNext) {
                cachedTimeSinceStartup = Time.realtimeSinceStartup;
                // The primary bar holds progress before the award, while the secondary bar
                // animates from that point to the new value.
                primaryFillBar.fillAmount = GlobalAppData.GlobalAppDataInstance.GetLevelProgressFrac(-1f);
                startFrac = primaryFillBar.fillAmount;
                endFrac = GlobalAppData.GlobalAppDataInstance.GetLevelProgressFrac(currentXP + awardedXP);
                barAnimationCompleteCallback = PrepareForTransition;
            } else {
                cachedTimeSinceStartup = Time.realtimeSinceStartup;
                primaryFillBar.fillAmount = GlobalAppData.GlobalAppDataInstance.GetLevelProgressFrac(-1f);
                startFrac = primaryFillBar.fillAmount;
                endFrac = 1f;
                barAnimationCompleteCallback = PrepareForTransition;
            }
        } else {
            // The test is strict, so a total exactly at the level's end takes the else branch and
            // no level-up is shown.
            if (currentXP + awardedXP > currentLevel.XPBase + currentLevel.XPNext) {
                cachedTimeSinceStartup = Time.realtimeSinceStartup;
                primaryFillBar.fillAmount = GlobalAppData.GlobalAppDataInstance.GetLevelProgressFrac(-1f);
                // nextLevel and nextLevelFrac are computed from the new total now, for
                // ShowLevelUpDisplay to use after the first pass fills the bar.
                nextLevel = GlobalAppData.GlobalAppDataInstance.GetPlayerLevel(currentXP + awardedXP);
                startFrac = primaryFillBar.fillAmount;
                endFrac = 1f;
                barAnimationCompleteCallback = ShowLevelUpDisplay;
                nextLevelFrac = GlobalAppData.GlobalAppDataInstance.GetLevelProgressFrac(currentXP + awardedXP);
            } else {
                cachedTimeSinceStartup = Time.realtimeSinceStartup;
                primaryFillBar.fillAmount = GlobalAppData.GlobalAppDataInstance.GetLevelProgressFrac(-1f);
                startFrac = primaryFillBar.fillAmount;
                endFrac = GlobalAppData.GlobalAppDataInstance.GetLevelProgressFrac(currentXP + awardedXP);
                barAnimationCompleteCallback = PrepareForTransition;
            }
        }
    }
    private void ShowLevelUpDisplay() {
        //Increase transition delay
        transitionDelay = 7.5f;

        //Show LEVEL UP Display
        LevelUpDisplay.SetActive(true);

        //SFX
        if(levelUpSound != null) {
            AudioManager.AudioManagerInstance.PlaySFX(levelUpSound, false);
        }

        //Reset fill bars
        primaryFillBar.fillAmount = 0f;
        secondaryFillBar.fillAmount = 0f;

        // Setup new level data
        if (currentLevelTF != null) {
            currentLevelTF.text = nextLevel.PlayerLevel.ToString();
        }
        if (nextLevelTF != null) {
            nextLevelTF.text = (nextLevel.PlayerLevel + 1).ToString();
        }

        //Start bar animation
        cachedTimeSinceStartup = Time.realtimeSinceStartup;
        // The callback is switched so the second pass ends in PrepareForTransition instead of
        // another level-up.
        barAnimationCompleteCallback = PrepareForTransition;
        bAnimatingBar = true;
        // The second pass runs from an empty bar to the progress inside the new level.
        startFrac = 0f;
        endFrac = nextLevelFrac;
        nextLevelFrac = 0f;
    } 
    private void PrepareForTransition() {
        cachedTimeSinceStartup = Time.realtimeSinceStartup;
        bTransitioning = true;
    }
    private void Update() {
        //Kick off bar animation after delay
        if(Time.realtimeSinceStartup - cachedTimeSinceStartup > 3f && !animatedOnce) {
            bAnimatingBar = true;
            cachedTimeSinceStartup = Time.realtimeSinceStartup;
            animatedOnce = true;
        }

        // Animate the secondary bar...
        if (bAnimatingBar) {
            // Elapsed seconds act directly as the lerp factor, so each pass lasts one second;
            // after 0.5 s going from 0.2 to 0.8 the bar shows 0.5.
            LerpVal = (Time.realtimeSinceStartup - cachedTimeSinceStartup);
            LerpVal = Mathf.Clamp01(LerpVal);
            float fillVal = Mathf.Lerp(startFrac, endFrac, LerpVal);
            secondaryFillBar.fillAmount = fillVal;
            if (LerpVal >= 1f) {
                // State is cleared before the callback runs, because ShowLevelUpDisplay sets new
                // fractions and bAnimatingBar that clearing afterwards would wipe.
                bAnimatingBar = false;
                LerpVal = 0f;
                startFrac = 0f;
                endFrac = 0f;

                //Perform callback...
                if(barAnimationCompleteCallback != null) {
                    barAnimationCompleteCallback();
                }
            }
        }

        //Track transition...
        if(bTransitioning) {
            // Measured from the timestamp set in PrepareForTransition.
            transitionCount = Time.realtimeSinceStartup - cachedTimeSinceStartup;
            if (transitionCount >= transitionDelay) {
                bTransitioning = false;

                //Fire transition...
                if(transitionCallback != null) {
                    transitionCallback();
                }
            }
        }
    }
    /// <summary>
    /// Fires the transition at once; the callback is dropped so the Update timers do not fire it
    /// again later.
    /// </summary>
    public void skipDisplay() {
        if (transitionCallback != null) {
            transitionCallback();
            transitionCallback = null;
        }
    }
}
