/*
 * Plain data record for one story chatter line: which story, tier and mission it belongs to, its
 * order and display time, the speaking character and portrait, the English text, and a UI control
 * to highlight.
 */
using UnityEngine;

public class MissionStoryData {
	public MissionStoryData ()
	{
	}

    public enum ScreenLocation { 
        carrier_screen,
        mission_screen,
        ingame_screen,
        result_screen
    }

    public string storyId
    {
        get;
        set;
    }
    public int tierId
    {
        get;
        set;
    }

    public string missionId
    {
        get;
        set;
    }

    public int sequence
    {
        get;
        set;
    }

    public float duration
    {
        get;
        set;
    }

    public string character
    {
        get;
        set;
    }

    public string characterPortrait
    {
        get;
        set;
    }

    public string chatterText_Eng
    {
        get;
        set;
    }

    public string highlightUIControl
    {
        get;
        set;
    }

}
