/// <summary>
/// Declares three operations for saving, loading and resetting an object's data.
/// </summary>
public interface ISaveable
{
	void Save();
	
	void Load();
	
	void ResetData();
}
