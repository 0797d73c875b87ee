/// <summary>
/// Holds one ValidationContext reference in a public field so callers can share it.
/// </summary>
internal sealed class OwnerContextHolder
{
	public ValidationContext Context;
}
