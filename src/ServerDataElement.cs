/// <summary>
/// Base of one row of a server table.
/// </summary>
[System.Serializable]
public class ServerDataElement
{
}
