using UnityEngine;

/// <summary>
/// Debug messages from the online services, written to the log.
/// </summary>
public class DebugText {
    public static void Print(string strText) {
        Debug.Log("[DebugText] " + strText);
    }
}
