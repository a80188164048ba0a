/*
 * Fills one challenge list row from an AchievementData: localised texts, progress, the current
 * level's reward, a fill bar and an icon. Reward icons come from GlobalAppData by RewardType
 * rather than from a fixed asset path.
 */
using UnityEngine;
using UnityEngine.UI;

public class ChallengeListButtonElementHandler : MonoBehaviour {

    [SerializeField]
    private Image background;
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
    private Text rewardAmount;
    [SerializeField]
    private Image rewardIcon;

    public void Initialise(AchievementData data, int currentProgress, int maxProgress, int currentLevel, int maxLevel) {

        //Setup texts
        headerTF.text = AlmeliaUtility.GetString(data.stringID_name);
        descriptionTF.text = AlmeliaUtility.GetString(data.stringID_desc);
        // A maxProgress of zero marks the challenge as complete, so the count is replaced by the
        // localised "done" text and the background turns green.
        if(maxProgress != 0) {
            progressTF.text = currentProgress.ToString() + "/" + maxProgress.ToString();
        } else {
            LocalisationEntry done = Resources.Load<LocalisationEntry>("Localisation/Global/done");
            // If the "done" asset cannot be loaded, the progress text keeps whatever it showed
            // before.
            if(done != null) {
                progressTF.text = done.localisedString;
            }

            background.color = Color.green;
        }
        
        // The entry for level n is rewards[n - 1], so "10:20" at level 1 shows "10".
        string[] rewards = data.Rewards.Split(':');

        // The reward of the current level is shown; a level without a Rewards entry is logged and
        // leaves the reward fields unchanged.
        if (currentLevel >= 1 && currentLevel <= rewards.Length) {
            rewardAmount.text = rewards[currentLevel - 1];
            rewardIcon.sprite = GlobalAppData.GlobalAppDataInstance.GetIconForID(data.RewardType, false);
        } else {
            Debug.LogError(" currentLevel " + currentLevel);
        }


        //Setup bar
        progressbar.fillAmount = (float)currentProgress / maxProgress;

        //Setup icon
        Sprite sprite = Resources.Load<Sprite>("Icons/Achievements/" + data.iconID);
        if (sprite == null) {
            sprite = Resources.Load<Sprite>("Icons/Achievements/placeholder");
        }
        iconHolder.sprite = sprite;

    }
}
