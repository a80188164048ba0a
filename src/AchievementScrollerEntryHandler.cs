/*
 * Fills a compact achievement entry with the localised name and an icon loaded by data.ids,
 * falling back to the placeholder sprite when that icon is absent.
 */
using UnityEngine;
using UnityEngine.UI;

public class AchievementScrollerEntryHandler : MonoBehaviour {


    [SerializeField]
    private Text headerTF;
    [SerializeField]
    private Image iconHolder;

    public void Initialise(AchievementData data) {

        headerTF.text = AlmeliaUtility.GetString(data.stringID_name);
        Sprite sprite = Resources.Load<Sprite>("Icons/Achievements/" + data.ids);
        if(sprite == null) {
            sprite = Resources.Load<Sprite>("Icons/Achievements/placeholder");
        }
        iconHolder.sprite = sprite;
    }
}
