/*
 * One row of the story config: story ID, trigger argument, screen location as a string, sequence
 * order, duration, speaker, portrait and English chatter text.
 */
using UnityEngine;

[System.Serializable]
class ServerDataStoryConfigElement : ServerDataElement
{
    private string _storyID;
    public string storyId
    {
        get
        {
            return _storyID;
        }
        set
        {
            _storyID = value;
        }
    }
    public string triggerArg { get; set; }
    public string location { get; set; }
    public int sequence { get; set; }
    public float duration { get; set; }


    public string character { get; set; }
    public string characterPortrait { get; set; }
    public string chatterText_Eng { get; set; }

    public ServerDataStoryConfigElement()
    {

    }
}
