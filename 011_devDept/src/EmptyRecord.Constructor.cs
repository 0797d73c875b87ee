internal sealed partial class EmptyRecord : RecordBase
{
	/// <summary>
	/// Takes no arguments and sets no fields, so every field keeps its default.
	/// </summary>
	public EmptyRecord()
	{
	}
}
