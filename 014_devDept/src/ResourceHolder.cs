/// <summary>
/// Mutable container exposing one public CacheSlot field, Payload, with no logic of its own.
/// </summary>
internal sealed class ResourceHolder
{
	public CacheSlot Payload;
}
