/*
 * Story config table bound to the StoryConfig sheet and the story.dat file.
 */
using UnityEngine;

[System.Serializable]
public class ServerDataStoryConfig : DataTable
{
    public ServerDataStoryConfig()
    {
        _strSheetName = "StoryConfig";
        _strFileName = "story.dat";
    }
}
