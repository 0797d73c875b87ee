/// <summary>
/// Adds no members; it exists as a RecordBase with nothing of its own.
/// </summary>
internal sealed class EmptyRecord : RecordBase
{
	public EmptyRecord()
	{
	}
}
