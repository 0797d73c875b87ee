/// <summary>
/// Returns the field names that belong to a given HardwareItem.
/// </summary>
internal interface INameProvider
{
	string[] GetFieldNames(HardwareItem item);
}
