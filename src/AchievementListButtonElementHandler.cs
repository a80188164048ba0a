/*
 * Fills one achievement list row from an AchievementData and progress counts: localised name and
 * description, "current/max" progress and level texts, the reward for the current level, a fill
 * bar and an icon. Initialise does all the work in one pass and keeps no state between calls.
 */
using UnityEngine;
using UnityEngine.UI;

public class AchievementListButtonElementHandler : MonoBehaviour {

    [SerializeField]
    private Image iconHolder;
    [SerializeField]
    private Text headerTF;
    [SerializeField]
    private Text descriptionTF;
    [SerializeField]
    private Text progressTF;
    [SerializeField]
    private Image progressbar;
    [SerializeField]
    private Text levelTF;
    [SerializeField]
    private Text rewardAmount;
    [SerializeField]
    private Image rewardIcon;

    public void Initialise(AchievementData data, int currentProgress, int maxProgress, int currentLevel, int maxLevel) {

        //Setup texts
        headerTF.text = AlmeliaUtility.GetString(data.stringID_name);
        descriptionTF.text = AlmeliaUtility.GetString(data.stringID_desc);
        progressTF.text = currentProgress.ToString() + "/" + maxProgress.ToString();
        levelTF.text = currentLevel + "/" + maxLevel;
        // Rewards is a colon-separated list indexed by level minus one, so "50:100:200" at level 2
        // shows "100".
        string[] rewards = data.Rewards.Split(':');

        // A level past the last Rewards entry leaves the reward fields as they were.
        if(currentLevel -1 < rewards.Length) {
            rewardAmount.text = rewards[currentLevel - 1];

            // A plane reward overwrites the amount just set with "1" and swaps in the plane icon.
            if (data.RewardType == "plane" && rewardIcon != null) {
                rewardIcon.sprite = Resources.Load<Sprite>("Icons/PlaneIcon");
                rewardAmount.text = "1";
            }
        }


        //Setup bar
        progressbar.fillAmount = (float)currentProgress / maxProgress;

        //Setup icon
        // The path is a literal string, so the same asset is loaded for every achievement.
        LocalisationEntry iconEntry = Resources.Load<LocalisationEntry>("Localisation/achievment/data.Description_text");
        // When that asset exists, its text replaces the description set from stringID_desc above.
        if(iconEntry != null) {
            descriptionTF.text = iconEntry.localisedString;
        }

        // The icon is looked up by data.ids, and the placeholder sprite is used when no sprite
        // exists at that path.
        Sprite sprite = Resources.Load<Sprite>("Icons/Achievements/" + data.ids);
        if(sprite == null) {
            sprite = Resources.Load<Sprite>("Icons/Achievements/placeholder");
        }
        iconHolder.sprite = sprite;

    }
}
