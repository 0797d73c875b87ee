/// <summary>
/// Base of the plain records: what every record carries.
/// </summary>
internal abstract class RecordBase
{
}
