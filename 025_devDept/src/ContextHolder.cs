/// <summary>
/// Carries a single ValidationContext reference.
/// </summary>
internal sealed class ContextHolder
{
	public ValidationContext Context;
}
