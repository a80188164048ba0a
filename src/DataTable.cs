/// <summary>
/// Base of the server tables: the sheet a table is bound to and the file it is cached as.
/// </summary>
[System.Serializable]
public class DataTable
{
    protected string _strSheetName;
    protected string _strFileName;
}
