/// <summary>
/// Has no members of its own; it carries only what RecordBase defines.
/// </summary>
internal sealed partial class EmptyRecord : RecordBase
{
}
