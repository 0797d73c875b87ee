/*
 * Derives from RecordBase and adds no members of its own.
 */
#nullable disable
internal sealed class EmptyState2 : RecordBase
{
}
