/// <summary>
/// Base of every table row that is looked up by its ID.
/// </summary>
public class BaseData {
	public BaseData() {}

	public string uniqueID { get; set; }
}
